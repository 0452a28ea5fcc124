using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PrintForm
{
    /// <summary>
    /// Prints a card panel as it shows: its background colour or image, then each label with its
    /// font, colours and alignment and each picture, on one page in the orientation asked.
    /// </summary>
    public class FormPrinting
    {
        public enum OrientationENum
        {
            Portrait,
            Landscape
        }

        private readonly Control carte;
        /// <summary>true: the card is centred on the page; false: it starts at the margins.</summary>
        private readonly bool estCentré;

        public OrientationENum Orientation { get; set; } = OrientationENum.Portrait;
        public bool PrintPreview { get; set; }
        public string NomPrint { get; set; } = "";

        public FormPrinting(Control carte, bool estCentré, bool printPreview)
        {
            this.carte = carte;
            this.estCentré = estCentré;
            PrintPreview = printPreview;
        }

        /// <summary>Sends the page to printer NomPrint, or shows its preview with PrintPreview.</summary>
        public void Print()
        {
            using (PrintDocument document = CréerDocument())
            {
                if (!PrintPreview)
                {
                    document.Print();
                    return;
                }
                using (PrintPreviewDialog apercu = new PrintPreviewDialog { Document = document })
                    apercu.ShowDialog();
            }
        }

        internal PrintDocument CréerDocument()
        {
            PrintDocument document = new PrintDocument();
            if (!string.IsNullOrEmpty(NomPrint)) document.PrinterSettings.PrinterName = NomPrint;
            document.DefaultPageSettings.Landscape = Orientation == OrientationENum.Landscape;
            document.PrintPage += (s, e) =>
            {
                Point origine = estCentré
                    ? new Point((e.PageBounds.Width - carte.Width) / 2, (e.PageBounds.Height - carte.Height) / 2)
                    : e.MarginBounds.Location;
                Dessiner(e.Graphics, origine);
                e.HasMorePages = false;
            };
            return document;
        }

        /// <summary>
        /// The page unit is a hundredth of an inch, so a 340 x 211 panel comes out at card size.
        /// A panel whose colour was never set keeps the paper white. The first control is the
        /// topmost, so the controls are drawn from the last.
        /// </summary>
        private void Dessiner(Graphics graphics, Point origine)
        {
            graphics.TranslateTransform(origine.X, origine.Y);
            Rectangle cadre = new Rectangle(Point.Empty, carte.Size);
            if (carte.BackColor != Control.DefaultBackColor) Remplir(graphics, carte.BackColor, cadre);
            if (carte.BackgroundImage != null) graphics.DrawImage(carte.BackgroundImage, cadre);
            for (int i = carte.Controls.Count - 1; i >= 0; i--)
            {
                Control élément = carte.Controls[i];
                Rectangle zone = élément.Bounds;
                if (élément.BackColor != carte.BackColor) Remplir(graphics, élément.BackColor, zone);
                if (élément.BackgroundImage != null) graphics.DrawImage(élément.BackgroundImage, zone);
                PictureBox image = élément as PictureBox;
                if (image != null && image.Image != null) graphics.DrawImage(image.Image, zone);
                Label libellé = élément as Label;
                if (libellé == null) continue;
                using (SolidBrush pinceau = new SolidBrush(libellé.ForeColor))
                using (StringFormat format = Alignement(libellé.TextAlign))
                    graphics.DrawString(libellé.Text, libellé.Font, pinceau, zone, format);
            }
        }

        private static void Remplir(Graphics graphics, Color couleur, Rectangle zone)
        {
            if (couleur.A == 0) return;
            using (SolidBrush pinceau = new SolidBrush(couleur))
                graphics.FillRectangle(pinceau, zone);
        }

        /// <summary>ContentAlignment is one bit a cell: columns 0x111, 0x222, 0x444; rows 0x00F, 0x0F0, 0xF00.</summary>
        private static StringFormat Alignement(ContentAlignment alignement)
        {
            int valeur = (int)alignement;
            return new StringFormat
            {
                Alignment = (valeur & 0x444) != 0 ? StringAlignment.Far : (valeur & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Near,
                LineAlignment = valeur >= 0x100 ? StringAlignment.Far : valeur >= 0x10 ? StringAlignment.Center : StringAlignment.Near
            };
        }
    }
}
