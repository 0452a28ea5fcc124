/*
 * Hosts a caption and two picture boxes, lets a mouse drag on any of them move or resize the whole
 * control, raises DeleteElement on the Delete key, and turns its state into an XElement. Mouse
 * dragging works only after InitInteractiveControl has been called. The two mouse handlers share
 * pointDépart and estRedimensionnement: MouseDown records the press point and chooses between
 * moving and resizing, and MouseMove applies that choice while the left button is held. GetXMLEE
 * writes children with the same names that ElementModel.GetElementModele reads back.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Linq;

namespace PelneliaPrintBadges
{
    /// <summary>
    /// A field placed on the card in the print-model designer: a caption (labelText), or the
    /// photo (pictureBox1) or QR code (pictureBox2) placeholder. The user drags it to move it,
    /// drags its bottom-right corner to resize it, and presses Delete to ask for its removal.
    /// </summary>
    public class usrInteractiveControl : UserControl
    {
        /// <summary>
        /// The corner handle's side in pixels. Resizing also keeps each side at least twice this,
        /// so the smallest size is 16 x 16.
        /// </summary>
        private const int TaillePoignée = 8;

        /// <summary>
        /// All three parts are docked Fill over the whole control. The picture boxes start hidden,
        /// so only the caption shows until a caller makes one of them visible.
        /// </summary>
        public Label labelText;
        public PictureBox pictureBox1;
        public PictureBox pictureBox2;

        public string texteInfoBulle { get; set; } = "";
        public int ChampInfosID { get; set; }
        /// <summary>
        /// Inverted when saved: true is written as EstAffichage 0, false as 1.
        /// </summary>
        public bool estNeAffichageLibelle { get; set; }
        public bool estTransparent { get; set; }

        public delegate void DeleteElementEventHandler(usrInteractiveControl usrInteractiveControl);
        public event DeleteElementEventHandler DeleteElement;

        /// <summary>
        /// The tooltip is attached to labelText only.
        /// </summary>
        private readonly ToolTip infoBulle = new ToolTip();
        private bool estInitialisé = false;
        private bool estRedimensionnement = false;
        /// <summary>
        /// Kept in this control's own client coordinates, whichever part was pressed.
        /// </summary>
        private Point pointDépart;

        public usrInteractiveControl()
        {
            // The caption's background is transparent, so the control's BackColor (the colour that
            // GetXMLEE saves) shows through it.
            labelText = new Label { Dock = DockStyle.Fill, ForeColor = Color.Black, BackColor = Color.Transparent, TextAlign = ContentAlignment.MiddleLeft };
            pictureBox1 = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
            pictureBox2 = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
            Controls.Add(labelText);
            Controls.Add(pictureBox1);
            Controls.Add(pictureBox2);
            Size = new Size(120, 20);
        }

        /// <summary>
        /// Wires the mouse on the control and its parts once, however often it is called; the
        /// tooltip is refreshed on every call.
        /// </summary>
        public void InitInteractiveControl()
        {
            // The tooltip is set before the guard, so changing texteInfoBulle and calling again
            // updates the tooltip without subscribing the handlers a second time.
            infoBulle.SetToolTip(labelText, texteInfoBulle);
            if (estInitialisé) return;
            estInitialisé = true;
            // Each child is subscribed as well, because a press on a child raises the event on
            // that child and not on this control.
            foreach (Control partie in new Control[] { this, labelText, pictureBox1, pictureBox2 })
            {
                partie.MouseDown += Partie_MouseDown;
                partie.MouseMove += Partie_MouseMove;
                // The children's Click and DoubleClick are passed on through OnClick and
                // OnDoubleClick, so subscribers to this control see clicks on any part. The
                // control's own clicks already raise them.
                if (partie == this) continue;
                partie.Click += (s, e) => OnClick(e);
                partie.DoubleClick += (s, e) => OnDoubleClick(e);
            }
        }

        private Point PointLocal(object sender, Point point)
        {
            // The point goes through screen coordinates to get from the sender's coordinates to
            // this control's. A press at (5, 3) on the docked label gives (5, 3) here.
            return PointToClient(((Control)sender).PointToScreen(point));
        }

        private void Partie_MouseDown(object sender, MouseEventArgs e)
        {
            // The control takes the focus so that a later Delete key reaches OnKeyDown.
            Focus();
            pointDépart = PointLocal(sender, e.Location);
            // A press counts as a resize only within 8 pixels of both the right and the bottom
            // edge. On a 120 x 20 control, (115, 15) resizes, since 115 >= 112 and 15 >= 12, while
            // (115, 5) moves.
            estRedimensionnement = pointDépart.X >= Width - TaillePoignée && pointDépart.Y >= Height - TaillePoignée;
        }

        private void Partie_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = PointLocal(sender, e.Location);
            // With the left button up, only the cursor changes, to show what a drag from that spot
            // would do.
            if (e.Button != MouseButtons.Left)
            {
                Cursor = point.X >= Width - TaillePoignée && point.Y >= Height - TaillePoignée ? Cursors.SizeNWSE : Cursors.SizeAll;
                return;
            }
            if (estRedimensionnement)
                Size = new Size(Math.Max(TaillePoignée * 2, point.X), Math.Max(TaillePoignée * 2, point.Y));
            else
                Location = new Point(Left + point.X - pointDépart.X, Top + point.Y - pointDépart.Y);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Delete only raises the event. Any removal is left to its subscribers.
            if (e.KeyCode == Keys.Delete) DeleteElement?.Invoke(this);
        }

        /// <summary>Font dialog for the caption, with its colour.</summary>
        public void Onpolice()
        {
            using (FontDialog dialogue = new FontDialog { Font = labelText.Font, Color = labelText.ForeColor, ShowColor = true })
            {
                // On cancel, the font and colour stay as they were.
                if (dialogue.ShowDialog() != DialogResult.OK) return;
                labelText.Font = dialogue.Font;
                labelText.ForeColor = dialogue.Color;
            }
        }

        /// <summary>Colour dialog for the background.</summary>
        public void OnColeurFone()
        {
            using (ColorDialog dialogue = new ColorDialog { Color = BackColor })
            {
                if (dialogue.ShowDialog() == DialogResult.OK) BackColor = dialogue.Color;
            }
        }

        /// <summary>
        /// The element that FormModele and PanelModel read back: position and size as whole
        /// numbers, the field, and the caption's look (ARGB colours, font parts with a '.'
        /// decimal point, alignment).
        /// </summary>
        public XElement GetXMLEE()
        {
            Font police = labelText.Font;
            // EstAffichage is the inverse of estNeAffichageLibelle. ForeColor is a signed ARGB
            // value, so black gives -16777216. The font size uses a '.' whatever the culture.
            // Style and Unit are enum numbers, so Bold plus Italic gives 3. TextAlign is the enum
            // name, such as MiddleLeft.
            return new XElement("element", new XAttribute("id", Name),
                new XElement("x", Left),
                new XElement("y", Top),
                new XElement("width", Width),
                new XElement("height", Height),
                new XElement("libelle", labelText.Text),
                new XElement("champInfoId", ChampInfosID),
                new XElement("EstAffichage", estNeAffichageLibelle ? 0 : 1),
                new XElement("InfoBulle", texteInfoBulle ?? ""),
                new XElement("BackColorA", BackColor.A),
                new XElement("BackColorR", BackColor.R),
                new XElement("BackColorG", BackColor.G),
                new XElement("BackColorB", BackColor.B),
                new XElement("ForeColor", labelText.ForeColor.ToArgb()),
                new XElement("Name", police.FontFamily.Name),
                new XElement("Size", police.Size.ToString(CultureInfo.InvariantCulture)),
                new XElement("Style", (int)police.Style),
                new XElement("Unit", (int)police.Unit),
                new XElement("GdiCharSet", police.GdiCharSet),
                new XElement("GdiVerticalFont", police.GdiVerticalFont),
                new XElement("TextAlign", labelText.TextAlign.ToString()));
        }
    }
}
