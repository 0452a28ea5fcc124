/*
 * Checks the badge print designer and printer without the server. It builds the model editor form,
 * writes a designed element to XML and reads it back as the print side reads it, and reads an
 * element XML that lacks newer children. It draws a card onto a bitmap through the print
 * document's page handler and generates a badge QR code. The tests are not in the "server"
 * collection, so they share no fixture.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using ControlLibraryPrintBadge;
using OPTIMA_EE.Model;
using PelneliaPrintBadges;
using PrintForm;
using PRIDETRO;
using Xunit;

namespace OptimaEE.Tests
{
    public class PrintModelDesignTests
    {
        [Fact]
        public void FormModeleFindsItsResources()
        {
            // Builds the editor with an empty model, null and no fields. The form must come up
            // with its controls, which requires its resources to load.
            using (var form = new FormModele(new PrintModel(), null, new List<ChampInfo>()))
                Assert.NotEmpty(form.Controls);
        }

        [Fact]
        public void DesignedElementIsReadBackAsThePrintReadersExpect()
        {
            // The label is shown (estNeAffichageLibelle true), which reads back as EstAffichage 0.
            var texte = new usrInteractiveControl { Name = "Nom", ChampInfosID = -1, estNeAffichageLibelle = true, texteInfoBulle = "Nom" };
            texte.labelText.Text = "Nom";
            texte.labelText.Font = new Font(FontFamily.GenericSansSerif, 8.25f, FontStyle.Bold);
            texte.labelText.ForeColor = Color.Navy;
            texte.labelText.TextAlign = ContentAlignment.MiddleRight;
            texte.BackColor = Color.FromArgb(255, 10, 20, 30);
            texte.SetBounds(15, 40, 120, 22);

            // GetXMLEE writes the control out, and GetElementModele reads it back. Position and
            // size come back as set by SetBounds, and the back colour comes back as separate A, R,
            // G, B strings.
            ElementModel lu = ElementModel.GetElementModele(texte.GetXMLEE());
            Assert.Equal(("Nom", -1, 15, 40, 120, 22), (lu.libelle, lu.champInfoId, lu.localX, lu.localY, lu.width, lu.height));
            ElementLabel look = lu.elementLabel;
            Assert.Equal((0, "Nom", "255", "10", "20", "30"), (look.EstAffichage, look.InfoBulle, look.BackColorA, look.BackColorR, look.BackColorG, look.BackColorB));
            // The fore colour is stored as the ToArgb integer, while the size is kept as invariant
            // text ("8.25").
            Assert.Equal(Color.Navy.ToArgb(), int.Parse(look.ForeColor));
            Assert.Equal(("8.25", "MiddleRight"), (look.Size, look.TextAlign));
            // Rebuilding the font from the stored name, size, style, unit, character set and
            // vertical flag must give a font equal to the original.
            var police = new Font(new FontFamily(look.Name), float.Parse(look.Size, CultureInfo.InvariantCulture), (FontStyle)int.Parse(look.Style), (GraphicsUnit)int.Parse(look.Unit), byte.Parse(look.GdiCharSet), bool.Parse(look.GdiVerticalFont));
            Assert.Equal(texte.labelText.Font, police);

            var photo = new usrInteractiveControl { Name = "pictureBoxPhoto" };
            photo.SetBounds(212, 3, 125, 125);
            // A picture element keeps the control's name in its id attribute, with x, y, width and
            // height as child elements in whole pixels.
            XElement element = photo.GetXMLEE();
            Assert.Equal("pictureBoxPhoto", element.Attribute("id").Value);
            Assert.Equal(new[] { "212", "3", "125", "125" }, new[] { element.Element("x").Value, element.Element("y").Value, element.Element("width").Value, element.Element("height").Value });
        }

        [Fact]
        public void OlderElementReadsAbsentChildrenAsEmpty()
        {
            // This element has no width, colour or alignment children, and its x is "12.5".
            var ancien = XElement.Parse("<element id='Prenom'><x>12.5</x><y>30</y><libelle>Prénom</libelle><champInfoId>-2</champInfoId><fontFamily>Arial</fontFamily><fontSize>9</fontSize></element>");
            ElementModel lu = ElementModel.GetElementModele(ancien);
            // The x of 12.5 comes back as 12 and the missing width as 0. The missing colour, fore
            // colour and alignment read as empty strings, and fontFamily is taken from its child.
            Assert.Equal((12, 30, 0, -2), (lu.localX, lu.localY, lu.width, lu.champInfoId));
            Assert.Equal(("", "", "", "Arial"), (lu.elementLabel.BackColorA, lu.elementLabel.ForeColor, lu.elementLabel.TextAlign, lu.elementLabel.fontFamily));
        }

        /// <summary>
        /// No printer exists on the test machine, so the page is drawn the way PrintDocument.Print
        /// draws it, through the document's PrintPage, onto a landscape sheet.
        /// </summary>
        [Fact]
        public void CardPrintsCentredOnThePageWithItsColours()
        {
            // A 340×211 blue card with a red strip at x 10–190, y 150–170.
            var carte = new Panel { Size = new Size(340, 211), BackColor = Color.Blue };
            carte.Controls.Add(new Label { Bounds = new Rectangle(10, 150, 180, 20), BackColor = Color.Red, Text = "" });
            var impression = new FormPrinting(carte, true, false) { Orientation = FormPrinting.OrientationENum.Landscape };
            PrintDocument document = impression.CréerDocument();

            using (var feuille = new Bitmap(1100, 850))
            using (Graphics g = Graphics.FromImage(feuille))
            {
                g.Clear(Color.White);
                // The margins are 100 on each side, but the expected position below centres the
                // card on the whole 1100×850 sheet.
                var page = new PrintPageEventArgs(g, new Rectangle(100, 100, 900, 650), new Rectangle(0, 0, 1100, 850), null);
                // OnPrintPage is protected, so it is called through reflection. It raises
                // PrintPage the way printing would.
                typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(document, new object[] { page });
                Assert.False(page.HasMorePages);
                // x0 = (1100 − 340) / 2 = 380 and y0 = (850 − 211) / 2 = 319 by integer division.
                // The checks sample blue inside the card, red inside the strip at (480, 479), and
                // white at (375, 314), just outside the top-left corner.
                int x0 = (1100 - 340) / 2, y0 = (850 - 211) / 2;
                Assert.Equal(Color.Blue.ToArgb(), feuille.GetPixel(x0 + 300, y0 + 20).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), feuille.GetPixel(x0 + 100, y0 + 160).ToArgb());
                Assert.Equal(Color.White.ToArgb(), feuille.GetPixel(x0 - 5, y0 - 5).ToArgb());
            }
        }

        /// <summary>PanelModel.SetModele itself calls WPF's MessageBox, which Mono lacks.</summary>
        [Fact]
        public void BadgeQrCodeIsDrawn()
        {
            // The smallest QR symbol is 21 modules wide, so a width of at least 21 × 20 = 420
            // pixels and a square image are expected for "1001".
            using (var carte = new PanelModel())
            using (Bitmap qr = carte.GeneratorQRCode("1001", 110))
                Assert.True(qr.Width >= 21 * 20 && qr.Width == qr.Height);
        }
    }
}
