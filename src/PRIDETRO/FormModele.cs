/*
 * Lets the user build or edit a badge template on a preview panel. Rows of a checkable field list
 * are dragged, or checked, onto the panel as movable interactive controls, and the panel
 * background is either a picked image or a stored colour. On load the form translates its labels,
 * fills the list and fetches the companies. It then either rebuilds the panel from the template
 * XML (orientation, background, then each element) or starts a new template with only the photo
 * box. objetSélectionné carries the list row from the mouse and check handlers into AjoutControle,
 * and objActuel holds the last clicked panel control for the context-menu actions. Saving uploads
 * a newly picked background, writes every interactive control into a "modele" XML root, uploads
 * that XML, then saves the model record and raises AjouterModele.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Text;
using OPTIMA_EE.Model;
using System.Linq;
using System.Xml.Linq;
using OPTIMA_EE;
using ControlLibraryPrintBadge;
using OPTIMA_EE.Service;

namespace PRIDETRO
{
    public partial class FormModele : Form
    {
        /// <summary>
        /// Deletes the template on the delete button, and on save uploads the XML and adds or
        /// updates the model record.
        /// </summary>
        private readonly PrintModelService _printModelService = new PrintModelService(OptimaEEContext.Api);

        /// <summary>
        /// Used here only to fetch the company list during Load.
        /// </summary>
        private readonly BadgeService _badgeService = new BadgeService(OptimaEEContext.Api);

        /// <summary>
        /// Sends a newly picked background image when the template is saved; see TransférerImage.
        /// </summary>
        private readonly UploadService _uploadService = new UploadService();

        /// <summary>
        /// Filled once in Load. The ids of all these companies are attached to the model record on
        /// every save.
        /// </summary>
        List<Societe> societes = new List<Societe>();

        /// <summary>
        /// The template being edited. Load enables the delete button only when its ModeleId is not
        /// 0. Load and save both read it, so it must be set. Save replaces it with a new PrintModel
        /// that keeps the same id.
        /// </summary>
        public PrintModel ModeleAModifier { get; set; }

        /// <summary>
        /// Supplies the "str_erreur" caption for error boxes and the "vuePhoto" and "corbeille"
        /// icons that btnFond switches between.
        /// </summary>
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormModele));

        /// <summary>
        /// Starts as a copy of the constructor's list and is replaced by the result of
        /// PanelModel.GetChampsInfos when the list view is filled.
        /// </summary>
        private List<ChampInfo> infosComplémentaire = null;

        /// <summary>
        /// The list row being placed on the panel. Mouse-down, the check handler and RefreshElement
        /// set it, AjoutControle reads it, and the normal path clears it again after adding a
        /// control.
        /// </summary>
        ListViewItem objetSélectionné;

        /// <summary>
        /// Full local path of the background picked in this session, or null when none was picked
        /// or the user cleared it. txtFond_TextChanged prefers it over the text box, and save
        /// uploads it.
        /// </summary>
        private string imageFond = null;

        /// <summary>
        /// The backgroundColor attribute read from the loaded template. The form never changes it
        /// and writes it back unchanged on save, so a new template saves an empty colour.
        /// </summary>
        string backgroundColorFond = "";

        /// <summary>
        /// The background path exactly as stored in the loaded template. Save compares it with
        /// imageFond to decide whether to upload.
        /// </summary>
        private string imageFond_Old = "";

        /// <summary>
        /// The template's XML root. When it is null, Load treats the form as creating a new
        /// template.
        /// </summary>
        XElement elemensXML;

        /// <summary>
        /// Stays false until Load finishes. Until then, dataGridViewInfos_ItemCheck ignores the
        /// check marks set while the panel is rebuilt, so loading cannot add or remove controls.
        /// </summary>
        bool estChargerListControle = false;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="FormModele"/>.
        /// </summary>
        public FormModele(PrintModel modele, XElement elemensXML, List<ChampInfo> champsInfos)
        {
            // Both designer picture boxes get a delete handler. They are the only instances used
            // for the photo and the QR code, and AddUserPicture reuses them.
            InitializeComponent();
            this.pictureBoxPhoto.DeleteElement += PictureBox_DeleteElement;
            this.pictureBoxQRCode.DeleteElement += PictureBox_DeleteElement;
            // Setting the index already raises SelectedIndexChanged, which sizes the panel for
            // landscape before any element is added.
            this.cboOrientation.SelectedIndex = 0;
            ModeleAModifier = modele;
            // ToList copies the caller's list, so later replacement of infosComplémentaire does
            // not touch the caller's list. A null champsInfos throws here.
            infosComplémentaire = champsInfos.ToList();
            this.elemensXML = elemensXML;
        }

        /// <summary>
        /// Removes from the panel every interactive control whose Tag is the same object as the Tag
        /// of the control asking to be deleted.
        /// </summary>
        void PictureBox_DeleteElement(PelneliaPrintBadges.usrInteractiveControl usrInteractiveControl)
        {
            List<Control> list = new List<Control>();
            // Matches are collected first and removed afterwards, so the Controls collection is
            // not changed while it is being enumerated.
            foreach (var item in this.panelModele.Controls)
            {
                if (item is PelneliaPrintBadges.usrInteractiveControl)
                {
                    // Tag is typed as object, so == compares references. Two ChampInfo objects
                    // with equal values do not match, and a null Tag never matches.
                    if (((PelneliaPrintBadges.usrInteractiveControl)item).Tag != null && ((PelneliaPrintBadges.usrInteractiveControl)item).Tag == usrInteractiveControl.Tag)
                    {
                        list.Add(((PelneliaPrintBadges.usrInteractiveControl)item));
                    }
                }
            }
            foreach (var item in list)
                this.panelModele.Controls.Remove(item);
        }

        /// <summary>
        /// Traduit les libellés du formulaire selon la langue configurée.
        /// </summary>
        private void Initialize()
        {
            // Any failure, such as a missing "langue" key or a missing translation, is swallowed,
            // and the labels keep their designer text.
            try
            {
                String lang;
                lang = Tools.GetConfigByKey("langue");
                Translate t = new Translate(lang);
                groupBoxModele.Text = t.GetString("BadgeOverview");
                labelNom.Text = t.GetString("ModelName");
                labelFond.Text = t.GetString("Background");
                lblOrientation.Text = t.GetString("Orientation");
                buttonCreation.Text = t.GetString("Save");
                buttonSupprimer.Text = t.GetString("FormMain.supprimer");
                buttonAnnuler.Text = t.GetString("FormMain.menuQuitter");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The order matters: the list must be filled before the panel is rebuilt, because
        /// AddUserPicture and RefreshElement look up list rows to check them.
        /// </summary>
        private void FormModele_Load(object sender, EventArgs e)
        {
            try
            {
                Initialize();
                ChargementchampsInfosUsagers();
                societes = _badgeService.GetSociétés();
                // Clearing the panel also removes the two designer picture boxes. They come back
                // only through AddUserPicture.
                panelModele.Controls.Clear();
                panelModele.BackgroundImage = null;
                txtFond.Text = "";
                cboOrientation.SelectedIndex = 0;
                if (elemensXML != null)
                {
                    //Charger le modele à modifier.
                    textBoxNom.Text = ModeleAModifier.Libelle;
                    RefreshModel();
                }
                else
                {
                    // A new template starts with the photo box only. -5 is the id that
                    // AddUserPicture maps to the photo box.
                    AddUserPicture(new ChampInfo() { ChampId = -5, Libelle = "Photo" });
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading, including a bad orientation attribute thrown from
                // RefreshModel, is shown in full, and the form stays open with whatever was built
                // so far.
                MessageBox.Show(ex.ToString(), resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // These lines run even after a load error. They need ModeleAModifier to be set,
            // because its id is read outside the try.
            buttonSupprimer.Enabled = (ModeleAModifier.ModeleId != 0);
            buttonCreation.Enabled = (textBoxNom.Text != string.Empty);
            // Set last so that the check marks placed during loading are not treated as user
            // checks.
            estChargerListControle = true;
        }

        /// <summary>
        /// Raised with the newly saved PrintModel after the record is stored. It is invoked without
        /// a null check, so a handler must be attached before the user saves.
        /// </summary>
        public event AjouterModeleEventHandler AjouterModele;

        public delegate void AjouterModeleEventHandler(object modele);

        /// <summary>
        /// Raised with the deleted model once DeleteModele returns true. Like AjouterModele, it
        /// needs a subscriber.
        /// </summary>
        public event SupprimerModeleEventHandler SupprimerModele;

        public delegate void SupprimerModeleEventHandler(object modele);

        /// <summary>
        /// Rebuilds the checkable list. Each row keeps its ChampInfo in Tag, and that same object
        /// becomes the Tag of any panel control made from the row.
        /// </summary>
        private void ChargementchampsInfosUsagers()
        {
            try
            {
                infosComplémentaire = PanelModel.GetChampsInfos(infosComplémentaire);
                // ListView.Clear removes columns as well as items. In List view only the items
                // matter here.
                dataGridViewInfos.Clear();
                foreach (ChampInfo champInfo in infosComplémentaire)
                {
                    // The row key is "i" followed by the field id, for example "i12". The text is
                    // the field label, and image index 0 is used for every row.
                    ListViewItem item = dataGridViewInfos.Items.Add("i" + champInfo.ChampId.ToString(), champInfo.Libelle, 0);
                    item.Tag = champInfo;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Puts the photo box or the QR-code box on the panel for the given field. It returns null
        /// when a panel control already carries this exact ChampInfo object, so dragging the same
        /// row twice adds nothing.
        /// </summary>
        private PelneliaPrintBadges.usrInteractiveControl AddUserPicture(ChampInfo champ)
        {
            foreach (var item in panelModele.Controls)
            {
                if (((Control)item).Tag == champ)
                    return null;
            }
            // Id -6 selects the QR-code box and any other id selects the photo box. Each box is a
            // single instance, so each can be on the panel only once at a time.
            var control = champ.ChampId == -6 ? pictureBoxQRCode : pictureBoxPhoto;
            panelModele.Controls.Add(control);
            control.InitInteractiveControl();
            control.labelText.Visible = false;
            // One control type serves both uses: only the inner picture matching the field is
            // shown, and the text label is hidden.
            control.pictureBox2.Visible = champ.ChampId == -6;//QR Code
            control.pictureBox1.Visible = !(champ.ChampId == -6);//Photo
            control.Tag = champ;
            control.BackgroundImageLayout = ImageLayout.Center;
            // The list row is found by ChampId, not by reference. RefreshPictureBox passes a fresh
            // ChampInfo, and the matching row still gets its check mark this way.
            foreach (ListViewItem item in dataGridViewInfos.Items)
            {
                if (item.Tag is ChampInfo && ((ChampInfo)item.Tag).ChampId == champ.ChampId)
                {
                    // After loading, checking the row raises ItemCheck again. That nested call
                    // reaches AddUserPicture with the same object and returns null at the Tag test
                    // above.
                    dataGridViewInfos.Items[item.Index].Checked = true;
                    dataGridViewInfos.Select();
                    break;
                }
            }
            return control;
        }

        /// <summary>
        /// Methode utilisée pour charger un fichier.
        /// </summary>
        /// <param name="EstLogo"></param>
        /// <returns></returns>
        private string ChargementFile(bool EstLogo)
        {
            // Returns the picked file's short name (SafeFileName), or "" on cancel or on any
            // error. A file that does not decode as an image shows its error message and also
            // yields "".
            try
            {
                OpenFileDialog fldiag = new OpenFileDialog();
                fldiag.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                fldiag.FileName = Application.ProductName + "(.bmp,Gif,JPEG)";
                fldiag.Filter = "Image (*.bmp,Gif,JPEG)|*.jpg;*.gif;*.jpeg;*.bmp;*.png|Tout Fichiers (*.*)|*.*";
                fldiag.FilterIndex = 1;
                // With CheckFileExists off, a typed name that does not exist is accepted by the
                // dialog and then fails in File.ReadAllBytes, which the inner catch reports.
                fldiag.CheckFileExists = false;

                try
                {
                    if (fldiag.ShowDialog() == DialogResult.OK)
                    {
                        if (fldiag.FileName != null)
                        {
                            // The file is read once, and closed at once, only to check that it
                            // decodes as an image. Both branches store the full path in imageFond,
                            // and only the short name is returned.
                            MemoryStream fs = new MemoryStream(File.ReadAllBytes(fldiag.FileName));
                            Image sourceimage = Image.FromStream(fs);
                            if (EstLogo)
                            {
                                imageFond = fldiag.FileName;
                            }
                            else
                            {
                                imageFond = fldiag.FileName;
                            }
                            fs.Close();
                            sourceimage.Dispose();
                            return fldiag.SafeFileName;
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return "";
        }

        /// <summary>
        /// Encodes the image as JPEG, whatever its source format. It returns null if encoding
        /// fails.
        /// </summary>
        private byte[] Image2ByteArray(Image img)
        {
            try
            {
                MemoryStream mstmp = new MemoryStream();
                img.Save(mstmp, ImageFormat.Jpeg);
                return mstmp.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Conversion tableau d'octets en image
        private Image ByteArray2Image(byte[] BArray)
        {
            // The stream is left open because GDI+ reads from it for the life of the returned
            // image. Invalid bytes return null instead of throwing.
            try
            {
                MemoryStream stByteArraytmp = new MemoryStream(BArray);
                return Image.FromStream(stByteArraytmp);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fires on user changes and whenever code sets SelectedIndex to a different value.
        /// </summary>
        private void cboOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            EstChangerOrientation();
        }

        /// <summary>
        /// Resizes the preview panel to the badge shape and pulls back controls that would fall
        /// outside the new shape. Only positions are moved; sizes stay as they are.
        /// </summary>
        private void EstChangerOrientation()
        {

            // Index 0 is "Paysage" in the combo box and index 1 is "Portrait", matching the
            // Orientations values. Reordering the combo items would swap the layouts.
            if (cboOrientation.SelectedIndex == (int)Orientations.horizontal)
            {
                panelModele.Width = 340;
                panelModele.Height = 211;
                panelModele.Left = 21;
                panelModele.Top = 57;

                foreach (Control control in panelModele.Controls)
                {
                    // For example, a control at Top 250 in a portrait layout moves to Top 190 when
                    // switching to landscape, inside the 211-pixel height.
                    if (control.Top > 210)
                        control.Top = 190;
                }
            }
            else
            {
                panelModele.Width = 211;
                panelModele.Height = 340;
                panelModele.Left = 85;
                panelModele.Top = 30;
                foreach (Control control in panelModele.Controls)
                {
                    // For example, a control at Left 250 moves to Left 100 when switching to
                    // portrait, inside the 211-pixel width.
                    if (control.Left > 130)
                        control.Left = 100;
                }
            }
        }

        /// <summary>
        /// The numeric values are what the template stores in its "orientation" attribute and what
        /// RefreshModel reads back as the combo index.
        /// </summary>
        public enum Orientations
        {
            horizontal = 0,
            vertical = 1
        }

        /// <summary>
        /// Adds the field in objetSélectionné to the panel at the given panel coordinates.
        /// objetSélectionné must be set beforehand. Photo and QR-code rows go through
        /// AddUserPicture, so this may return null, and on that path the selection is not cleared.
        /// </summary>
        private PelneliaPrintBadges.usrInteractiveControl AjoutControle(System.Drawing.Point mouseMove)
        {
            if (objetSélectionné.Tag is ChampInfo && (((ChampInfo)objetSélectionné.Tag).ChampId == -5 || ((ChampInfo)objetSélectionné.Tag).ChampId == -6))
            {
                ChampInfo champ = (ChampInfo)objetSélectionné.Tag;
                return AddUserPicture(champ);
            }
            else
            {
                PelneliaPrintBadges.usrInteractiveControl newControl = new PelneliaPrintBadges.usrInteractiveControl();
                Size size = new Size(32, 32);
                Size maximumSize = new Size(5000, 1050);
                newControl.Name = objetSélectionné.Text;
                newControl.texteInfoBulle = objetSélectionné.Text;
                if (objetSélectionné.Tag is ChampInfo)
                    newControl.ChampInfosID = ((ChampInfo)objetSélectionné.Tag).ChampId;
                newControl.labelText.Text = objetSélectionné.Text;
                // The new control shares the list row's Tag object, which lets the uncheck path
                // and PictureBox_DeleteElement find it by reference.
                newControl.Tag = objetSélectionné.Tag;
                newControl.InitInteractiveControl();
                // A double-click runs the same Onpolice action as the "Changer la police" menu
                // entry.
                newControl.DoubleClick += new EventHandler(this.Onpolice_DoubleClick);
                newControl.ContextMenuStrip = contextMenuStrip1;
                // A click makes the control objActuel, the target of every context-menu action.
                newControl.Click += new EventHandler(this.OnSelected_Click);
                newControl.Location = new Point(mouseMove.X, mouseMove.Y);
                // A point past the panel's width or height falls back to (9, 12). The same point
                // is used when a row is checked rather than dragged.
                if (newControl.Location.Y > panelModele.Height || newControl.Location.X > panelModele.Width)
                    newControl.Location = new Point(9, 12);
                // This is a single pass in panel order, and each exact match pushes the new
                // control 20 pixels down. For example, with controls at (9,12) and then (9,32), a
                // new control at (9,12) ends at (9,52).
                foreach (Control control in panelModele.Controls)
                {
                    if (control.Location.X == newControl.Location.X && control.Location.Y == newControl.Location.Y)
                    {
                        newControl.Location = new Point(newControl.Location.X, newControl.Location.Y + 20);
                    }
                }
                // FromArgb(0) is black with alpha 0.
                newControl.ForeColor = Color.FromArgb(0);
                panelModele.Controls.Add(newControl);
                newControl.InitInteractiveControl();
                newControl.Focus();
                objetSélectionné = null;
                return newControl;
            }
        }

        private void Onpolice_DoubleClick(object sender, EventArgs e)
        {
            PelneliaPrintBadges.usrInteractiveControl usrInteractiveControl = (PelneliaPrintBadges.usrInteractiveControl)sender;
            usrInteractiveControl.Onpolice();
        }

        PelneliaPrintBadges.usrInteractiveControl objActuel = null;

        /// <summary>
        /// Keeps the "Ne pas afficher le libellé" check mark in step with the flag of the control
        /// just clicked. A failed cast is ignored.
        /// </summary>
        private void OnSelected_Click(object sender, EventArgs e)
        {
            try
            {
                objActuel = (PelneliaPrintBadges.usrInteractiveControl)sender;
                StripMenuItemLibelleAffichage.Checked = objActuel.estNeAffichageLibelle;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts the upload of the local file tabImage under the short name that the saved XML
        /// refers to. It does not wait for the upload to finish.
        /// </summary>
        private void TransférerImage(string name, string tabImage)
        {
            try
            {
                // Errors thrown while starting the upload reach the catch below. Errors raised
                // once the upload is running reach only the continuation.
                var task = _uploadService.UploadUpdate(tabImage, name, "jpg", "modele");

                // A failed upload is reported once it ends; the template is saved meanwhile.
                task.ContinueWith(t => { if (t.Status != TaskStatus.RanToCompletion || !t.Result) MessageBox.Show("Erreur de transfert de l'image " + name, resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error); });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The window title follows the template name, and the save button is enabled only while
        /// the name is not empty.
        /// </summary>
        private void textBoxNom_TextChanged(object sender, EventArgs e)
        {
            this.Text = textBoxNom.Text;
            GérerBoutonOK();
        }

        /// <summary>
        /// Active le bouton d'enregistrement si un nom de modèle est saisi.
        /// </summary>
        private void GérerBoutonOK()
        {
            buttonCreation.Enabled = (textBoxNom.Text != string.Empty);
        }

        /// <summary>
        /// Applies the template's background. A non-empty BackgroundImage attribute wins, and
        /// backgroundColor is read only when there is no image. Any error, such as an unreachable
        /// image URL, is swallowed and leaves the panel without a background.
        /// </summary>
        private void RefreshPanelModele(XElement objets)
        {
            try
            {
                if (objets.Attribute("BackgroundImage") != null && objets.Attribute("BackgroundImage").Value != "")
                {
                    string img = objets.Attribute("BackgroundImage").Value;
                    var host = OptimaEEContext.Host;
                    if (img.Contains(@".."))
                    {
                        // A stored path containing ".." keeps only the part after the first "..",
                        // which is appended to scheme and host; e.g. "../SydaZo/modeles/a.jpg"
                        // becomes Scheme + Host + "/SydaZo/modeles/a.jpg". A path with a second
                        // ".." would lose everything after it.
                        img = OptimaEEContext.Scheme + host + img.Split(new string[] { @"..", }, StringSplitOptions.None)[1];
                    }
                    else
                        img = OptimaEEContext.Scheme + host + img;
                    // The download comes before txtFond is set. If the download fails, the text
                    // box stays empty and the button keeps its pick icon.
                    Stream myStream = GetBitmapImage(img);
                    panelModele.BackgroundImage = System.Drawing.Image.FromStream(myStream);
                    panelModele.BackgroundImage.Tag = objets.Attribute("BackgroundImage").Value;
                    imageFond_Old = objets.Attribute("BackgroundImage").Value;
                    // Only the file name is shown in the text box; the "../SydaZo/modeles/"
                    // prefix is added back when the template is saved.
                    txtFond.Text = imageFond_Old.Replace("../SydaZo/modeles/", "");
                }
                else if (objets.Attribute("backgroundColor") != null && objets.Attribute("backgroundColor").Value != "")
                {
                    int outInt = 0;
                    // If the value is not an integer, no colour is applied, but it is still kept
                    // in backgroundColorFond and written back on save.
                    bool b = Int32.TryParse(objets.Attribute("backgroundColor").Value, out outInt);
                    backgroundColorFond = objets.Attribute("backgroundColor").Value;

                    if (b == true)
                    {
                        if (outInt < 0)
                            outInt = outInt * (-1);

                        // The stored colour is an RGB integer, written as six hex digits with
                        // leading zeros for FromHtml. For example, 255 gives "#0000ff" and 65280
                        // gives "#00ff00". Negative values are first made positive.
                        String codeRGB = "#" + String.Format("{0:x6}", outInt);

                        Color FondEtiquette = ColorTranslator.FromHtml(codeRGB);
                        panelModele.BackColor = FondEtiquette;
                    }
                }
            }
            catch
            {

            }
            // The icon shows what the next click on btnFond does. When the text box is empty the
            // click picks a file ("vuePhoto"); otherwise it clears it ("corbeille").
            if (txtFond.Text == "")
                btnFond.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("vuePhoto")));
            else
                btnFond.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("corbeille")));
        }

        ///Permet de faire une rafraichissement du control modele
        private void RefreshModel()
        {
            // Rebuilds the panel from elemensXML. The "orientation" attribute must exist and hold
            // an integer, or the exception goes up to Load.
            XElement objets = elemensXML;
            cboOrientation.SelectedIndex = int.Parse(objets.Attribute("orientation").Value);
            // Setting the index to the value it already has raises no event, so the layout is
            // applied here explicitly.
            EstChangerOrientation();
            RefreshPanelModele(objets);

            // Each "element" child is handled on its own. A failing element shows its message and
            // the loop goes on. Elements without an "id" attribute are skipped.
            foreach (XElement element in objets.Elements("element"))
            {
                try
                {
                    if (element.Attribute("id") != null)
                    {
                        switch (element.Attribute("id").Value)
                        {
                            // An "image1" element sets the background the same way as the root
                            // attribute. It is read after RefreshPanelModele, so it replaces an
                            // image set from the attribute.
                            case "image1":
                                if (element.Element("image") != null && element.Element("image").Value != "")
                                {
                                    string img = element.Element("image").Value;
                                    var host = OptimaEEContext.Host;
                                    if (img.Contains(@".."))
                                        img = OptimaEEContext.Scheme + host + img.Split(new string[] { @"..", }, StringSplitOptions.None)[1];
                                    else
                                        img = OptimaEEContext.Scheme + host + img;
                                    Stream myStream = GetBitmapImage(img);
                                    panelModele.BackgroundImage = System.Drawing.Image.FromStream(myStream);
                                    panelModele.BackgroundImage.Tag = element.Element("image").Value;
                                    imageFond_Old = element.Element("image").Value;
                                    txtFond.Text = imageFond_Old.Replace("../SydaZo/modeles/", "");
                                }
                                break;
                            case "imagePhotoUsager":
                            case "Photo":
                            case "pictureBoxPhoto":
                                RefreshPictureBox(element);
                                break;
                            case "pictureBoxQRCode":
                                RefreshPictureBoxQRCode(element);
                                break;
                            default:
                                // Other ids are parsed into an ElementModel. Id -10 combined with
                                // one of the two picture-box names is routed to the matching
                                // picture box, and every other element becomes a field control.
                                var elementModele = ElementModel.GetElementModele(element);
                                if(elementModele.champInfoId == -10 && elementModele.libelle == "pictureBoxPhoto")
                                    RefreshPictureBox(element);
                                else if (elementModele.champInfoId == -10 && elementModele.libelle == "pictureBoxQRCode")
                                    RefreshPictureBoxQRCode(element);
                                else
                                    RefreshElement(elementModele);
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }
        /// <summary>
        /// Puts the photo box on the panel and applies the stored position and size. A missing x,
        /// y, width or height element throws, and RefreshModel's per-element catch handles it.
        /// </summary>
        private void RefreshPictureBox(XElement element)
        {
            // A fresh ChampInfo never matches an existing Tag by reference, so this always gets
            // the photo box back and never null.
            var usr = AddUserPicture(new ChampInfo() { ChampId = -5, Libelle = "Pohto" });
            foreach (ListViewItem item in dataGridViewInfos.Items)
            {
                if (item.Tag is ChampInfo && ((ChampInfo)item.Tag).ChampId == -5)
                {
                    dataGridViewInfos.Items[item.Index].Checked = true;
                    dataGridViewInfos.Select();
                    break;
                }
            }
            // Coordinates are stored with "." as the decimal separator, which the invariant culture
            // reads on any system. The fractional part is dropped by the cast, so "12.7" becomes
            // 12.
            usr.Left =(int)float.Parse(element.Element("x").Value, System.Globalization.CultureInfo.InvariantCulture);
            usr.Top = (int)float.Parse(element.Element("y").Value, System.Globalization.CultureInfo.InvariantCulture);
            usr.Width = (int)float.Parse(element.Element("width").Value, System.Globalization.CultureInfo.InvariantCulture);
            usr.Height = (int)float.Parse(element.Element("height").Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same as RefreshPictureBox, but for the QR-code box, selected by id -6.
        /// </summary>
        private void RefreshPictureBoxQRCode(XElement element)
        {

            var usr = AddUserPicture(new ChampInfo() { ChampId = -6, Libelle = "QR Code" });
            foreach (ListViewItem item in dataGridViewInfos.Items)
            {
                if (item.Tag is ChampInfo && ((ChampInfo)item.Tag).ChampId == -6)
                {
                    dataGridViewInfos.Items[item.Index].Checked = true;
                    dataGridViewInfos.Select();
                    break;
                }
            }
            usr.Left = (int)float.Parse(element.Element("x").Value, System.Globalization.CultureInfo.InvariantCulture);
            usr.Top = (int)float.Parse(element.Element("y").Value, System.Globalization.CultureInfo.InvariantCulture);
            usr.Width = (int)float.Parse(element.Element("width").Value, System.Globalization.CultureInfo.InvariantCulture);
            usr.Height = (int)float.Parse(element.Element("height").Value, System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Recreates one field control from a parsed element. It supports two stored label formats:
        /// ARGB bytes with full font details, or an older decimal RGB with a font family and size.
        /// </summary>
        private void RefreshElement(ElementModel elementModel)
        {
            try
            {
                // The row is matched by field id. Setting Checked during loading does not add a
                // control, because estChargerListControle is still false.
                foreach (ListViewItem item in dataGridViewInfos.Items)
                {
                    if (item.Tag is ChampInfo && ((ChampInfo)item.Tag).ChampId == elementModel.champInfoId)
                    {
                        objetSélectionné = item;
                        dataGridViewInfos.Items[item.Index].Checked = true;
                        break;
                    }
                }
                // When no list row has this id, a standalone ListViewItem that is not in the list
                // is used only to build the control.
                if (objetSélectionné == null)
                {
                    objetSélectionné = new ListViewItem();
                    objetSélectionné.Text = elementModel.libelle;
                    objetSélectionné.Tag = new ChampInfo() { Libelle = elementModel.libelle, ChampId = elementModel.champInfoId };
                }
                // The stored coordinates can still be changed by AjoutControle when they lie off
                // the panel or exactly on another control.
                var control = this.AjoutControle(new System.Drawing.Point()
                {
                    X = elementModel.localX,
                    Y = elementModel.localY
                });
                control.Width = elementModel.width;
                control.Height = elementModel.height;
                // An EstAffichage of 0 sets the flag that the "Ne pas afficher le libellé" menu
                // entry toggles.
                control.estNeAffichageLibelle = elementModel.elementLabel.EstAffichage == 0;
                // For id -10, a non-empty InfoBulle replaces both the shown text and the tooltip
                // text.
                if (elementModel.champInfoId == -10 && elementModel.elementLabel.InfoBulle != "")
                {
                    control.labelText.Text = elementModel.elementLabel.InfoBulle;
                    control.texteInfoBulle = elementModel.elementLabel.InfoBulle;
                }
                // A non-empty BackColorA marks the newer format. Each of the four channels must
                // parse as a byte from 0 to 255.
                if(elementModel.elementLabel.BackColorA != "")
                {
                    try
                    {
                        // A parse error in the channels is swallowed and leaves the default
                        // colour, while the rest of the label settings are still applied.
                        control.BackColor = Color.FromArgb
                        (
                            byte.Parse(elementModel.elementLabel.BackColorA),
                            byte.Parse(elementModel.elementLabel.BackColorR),
                            byte.Parse(elementModel.elementLabel.BackColorG),
                            byte.Parse(elementModel.elementLabel.BackColorB)
                        );
                        // Opaque white, named "ffffffff", is shown as transparent.
                        if (control.BackColor.Name == "ffffffff")
                        {
                            control.BackColor = Color.Transparent;
                        }
                    }
                    catch (Exception)
                    {

                    }
                    if (elementModel.elementLabel.ForeColor != "")
                        control.labelText.ForeColor = Color.FromArgb(int.Parse(elementModel.elementLabel.ForeColor));
                    if (elementModel.elementLabel.Name != "")
                    {
                        // float.Parse uses the current culture. Replacing "." with that culture's
                        // separator lets a stored "8.25" read as 8.25 under a comma culture too.
                        string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        // Style and unit are stored as the integer values of the FontStyle and
                        // GraphicsUnit enums, and the last two parts as a byte and a bool.
                        control.labelText.Font = new Font(new System.Drawing.FontFamily(elementModel.elementLabel.Name), float.Parse(elementModel.elementLabel.Size.Replace(".", decimalSeparator)), (FontStyle)int.Parse(elementModel.elementLabel.Style), (GraphicsUnit)int.Parse(elementModel.elementLabel.Unit), byte.Parse(elementModel.elementLabel.GdiCharSet), bool.Parse(elementModel.elementLabel.GdiVerticalFont));
                    }
                    if (elementModel.elementLabel.TextAlign == "MiddleCenter")
                        control.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    else if (elementModel.elementLabel.TextAlign == "MiddleLeft")
                        control.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    else if (elementModel.elementLabel.TextAlign == "MiddleRight")
                        control.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                }
                else
                {
                    // Older format: the decimal RGB value is written as six hex digits, so
                    // 16777215 becomes "#ffffff".
                    if (elementModel.elementLabel.backgroundColor != "")
                    {
                        String codeRGB = "#" + string.Format("{0:x6}", long.Parse(elementModel.elementLabel.backgroundColor));

                        Color FondEtiquette = ColorTranslator.FromHtml(codeRGB);
                        control.BackColor = FondEtiquette;
                    }
                    // An empty colour or "000" leaves the default label colour.
                    if (elementModel.elementLabel.color != "" && elementModel.elementLabel.color != "000")
                    {
                        String codeRGB = "#" + String.Format("{0:x6}", long.Parse(elementModel.elementLabel.color));
                        Color codeCouleurForecolor = ColorTranslator.FromHtml(codeRGB);
                        control.labelText.ForeColor = codeCouleurForecolor;
                    }
                    // Here the size is parsed with the current culture and no separator
                    // replacement, so "8.25" works only where "." is the decimal separator.
                    control.labelText.Font = new Font(new System.Drawing.FontFamily(elementModel.elementLabel.fontFamily), float.Parse(elementModel.elementLabel.fontSize));
                    if (elementModel.elementLabel.TextAlign == "MiddleCenter")
                        control.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    else if (elementModel.elementLabel.TextAlign == "MiddleLeft")
                        control.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    else if (elementModel.elementLabel.TextAlign == "MiddleRight")
                        control.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                }
            }
            catch (Exception ex)
            {
                // A failure shows its message. The control stays on the panel with whatever was
                // applied before the error.
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Downloads the resource at url synchronously and returns it as an in-memory stream
        /// positioned at 0, which the caller owns. Network or HTTP errors are thrown to the caller.
        /// </summary>
        public Stream GetBitmapImage(string url)
        {
            var myRequest = (HttpWebRequest)WebRequest.Create(url);

            myRequest.AllowWriteStreamBuffering = true;
            // The image is copied into memory and the response closed, so no connection stays
            // held; Image.FromStream keeps the returned copy for the image's lifetime.
            using (var myResponse = (HttpWebResponse)myRequest.GetResponse())
            {
                var copie = new MemoryStream();
                myResponse.GetResponseStream().CopyTo(copie);
                copie.Position = 0;
                return copie;
            }
        }

        private void dataGridViewInfos_MouseDown(object sender, MouseEventArgs e)
        {
            var dataGridView = (ListView)sender;

            // A press on empty space in the list returns null and starts no drag.
            var liaison = dataGridView.GetItemAt(e.X, e.Y);

            if (liaison != null)
            {
                // DoDragDrop blocks until the drop ends, so the selection is assigned first for
                // the drop handler to read. This same handler is also wired to MouseUp.
                objetSélectionné = liaison;
                dataGridView.DoDragDrop(liaison, DragDropEffects.All);
            }
        }

        /// <summary>
        /// Every drag is accepted, whatever data it carries. The drop handler relies on
        /// objetSélectionné rather than on the dragged data.
        /// </summary>
        private void panelModele_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        private void panelModele_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // e.X and e.Y are screen coordinates, turned into the panel's own; positions off
                // the panel fall back to (9, 12) in AjoutControle.
                Point mouseMove = panelModele.PointToClient(new Point(e.X, e.Y));

                // If nothing is selected, AjoutControle throws, and the message is shown below.
                AjoutControle(mouseMove);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void panelModele_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Clears any pending selection, so a later drop has nothing to place until a row is
        /// pressed again.
        /// </summary>
        private void dataGridViewInfos_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                objetSélectionné = null;
            }
            catch
            {

            }
        }

        private void buttonAnnuler_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnLogo_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Permet de Selectionner ou bien de suprimmer une image du
        /// TextForm Txtfond
        /// Assigner l'image au variable fond  
        /// L'utilisateur peut selectionner une image ou bien suprimmer  image deja existant
        /// en cliquant sur le bouton du fond 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFond_Click(object sender, EventArgs e)
        {
            // The button toggles. With a background named, it clears it; otherwise it opens the
            // file picker.
            if (txtFond.Text != "")
            {
                // The picked file is forgotten too, so it is neither shown again nor uploaded.
                imageFond = null;
                txtFond.Text = "";
            }
            else
            {
                // A cancelled or failed pick returns "", so the text box stays empty. Setting
                // txtFond.Text runs txtFond_TextChanged, which loads the preview.
                string chemin = ChargementFile(false);
                if (chemin.Length >= 1)
                    txtFond.Text = chemin;
            }
        }

        /// <summary>
        /// Updates the preview background whenever the file name changes. A freshly picked full
        /// path in imageFond wins over the text box. With both empty, the background is removed.
        /// </summary>
        private void txtFond_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (imageFond != null && imageFond != "")
                {
                    panelModele.BackgroundImage = Image.FromFile(imageFond);
                    panelModele.BackgroundImage.Tag = txtFond.Text;
                }
                else if (txtFond.Text != "")
                {
                    // After a load, the text holds only a short file name. If that name is not
                    // found as a local file, the exception is swallowed and the downloaded
                    // background stays.
                    panelModele.BackgroundImage = Image.FromFile(txtFond.Text);
                    panelModele.BackgroundImage.Tag = txtFond.Text;
                }
                else
                    panelModele.BackgroundImage = null;
            }
            catch
            {

            }
            if (txtFond.Text == "")
                btnFond.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("vuePhoto")));
            else
                btnFond.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("corbeille")));
        }

        /// <summary>
        /// Asks for confirmation, then deletes the template record. SupprimerModele is raised only
        /// when DeleteModele returns true.
        /// </summary>
        private void buttonSupprimer_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(@"Confirmer la suppression de cet élément", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    if (_printModelService.DeleteModele(ModeleAModifier))
                        SupprimerModele(ModeleAModifier);
                    // Reached after any answer from DeleteModele that does not throw. Setting
                    // DialogResult closes the form when it was opened with ShowDialog.
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Saves the template. The order is: name check, background upload, XML built from the
        /// panel, XML upload, model record add or update, then the AjouterModele event.
        /// </summary>
        private void buttonCreation_Click(object sender, EventArgs e)
        {
            if (textBoxNom.Text == null || textBoxNom.Text == "")
            {
                MessageBox.Show(@"Erreur nom de modèle", "Modeles", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                try
                {
                    // imageFond is a local path and imageFond_Old a stored server path, so they
                    // differ whenever a file was picked in this session. The upload is only
                    // started, and its failure is reported later.
                    if (imageFond != null && imageFond != "")
                        if (imageFond_Old != imageFond)
                            TransférerImage(txtFond.Text, imageFond);
                }
                catch { }
                try
                {

                    XElement root = new XElement("modele");
                    if (txtFond.Text != "")
                    {
                        try
                        {
                            // The stored path is the fixed folder prefix plus the short name, the
                            // same prefix RefreshPanelModele removes for display.
                            root.SetAttributeValue("BackgroundImage", "../SydaZo/modeles/" + txtFond.Text);
                        }
                        catch (Exception)
                        { }
                    }
                    else
                        root.SetAttributeValue("BackgroundImage", "");

                    foreach (Control oControl in panelModele.Controls)
                    {
                        PelneliaPrintBadges.usrInteractiveControl c = oControl as PelneliaPrintBadges.usrInteractiveControl;
                        if (c != null)
                        {
                            // AddFirst puts each control's element in front of the ones already
                            // added, so the XML lists the controls in reverse panel order.
                            root.AddFirst(c.GetXMLEE());
                        }
                    }
                    root.SetAttributeValue("ID", ModeleAModifier != null ? ModeleAModifier.ModeleId.ToString() : "0");
                    root.SetAttributeValue("libelle", textBoxNom.Text);
                    root.SetAttributeValue("backgroundColor", backgroundColorFond);
                    root.SetAttributeValue("orientation", cboOrientation.SelectedIndex);
                    // UploadModele returns the file name that is stored as Fichier on the model
                    // record.
                    var fileName = _printModelService.UploadModele(root);
                    // The id comes from the model being edited, so an update keeps its id and a
                    // new template keeps 0.
                    var mId = ModeleAModifier.ModeleId;
                    ModeleAModifier = new PrintModel()
                    {
                        Libelle = textBoxNom.Text,
                        ModeleId = mId,
                        Fichier = fileName,
                        SocieteIds = societes.Select(x => x.SocieteId).ToList()
                    };

                    // When the record is saved, subscribers get the new model and the form closes.
                    // When it is not, an error is shown and the form stays open for another try.
                    if (_printModelService.AddOrUpdateModele(ModeleAModifier))
                    {
                        AjouterModele(ModeleAModifier);
                        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    }
                    else
						MessageBox.Show("Erreur d'enregistrement de modele", resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
				catch (Exception ex)
                {
					MessageBox.Show(ex.Message, resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
            }
        }

        /// <summary>
        /// Runs the font action on the selected control. Exceptions are caught into a local string
        /// and nothing is shown.
        /// </summary>
        private void MenuItemfont_Click(object sender, EventArgs e)
        {
            try
            {
                if (objActuel != null)
                    objActuel.Onpolice();
                else
                    MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                string str = ex.ToString();
            }
        }

        /// <summary>
        /// Removes the selected control from the panel only. Its list row keeps its check mark, so
        /// a later click on that row unchecks it instead of adding a control.
        /// </summary>
        private void MenuItemSupprimer_Click(object sender, EventArgs e)
        {
            try
            {
                panelModele.Controls.Remove(objActuel);
                objActuel = null;
            }
            catch (Exception ex)
            {
                string str = ex.ToString();
            }
        }

        /// <summary>
        /// ItemCheck fires before the check mark changes, so Checked still shows the old state. An
        /// unchecked row being checked adds its control at (9, 12), and a checked row being
        /// unchecked removes its controls.
        /// </summary>
        private void dataGridViewInfos_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                if (estChargerListControle)
                {

                    if (!dataGridViewInfos.Items[e.Index].Checked)
                    {
                        System.Drawing.Point mouseMove = new System.Drawing.Point(9, 12);
                        objetSélectionné = dataGridViewInfos.Items[e.Index];
                        AjoutControle(mouseMove);
                    }
                    else
                    {
                        List<Control> list = new List<Control>();
                        foreach (var item in this.panelModele.Controls)
                        {
                            if (item is PelneliaPrintBadges.usrInteractiveControl)
                            {
                                // A control is removed when any of three rules matches: the same
                                // Tag object, a Name equal to the row text, or the same ChampId.
                                // The removals are collected first and made afterwards.
                                if (((PelneliaPrintBadges.usrInteractiveControl)item).Tag != null && ((PelneliaPrintBadges.usrInteractiveControl)item).Tag == dataGridViewInfos.Items[e.Index].Tag)
                                {
                                    list.Add(((PelneliaPrintBadges.usrInteractiveControl)item));
                                }
                                else if (((PelneliaPrintBadges.usrInteractiveControl)item).Name == dataGridViewInfos.Items[e.Index].Text)
                                {


                                    list.Add(((PelneliaPrintBadges.usrInteractiveControl)item));
                                }
                                else if (((PelneliaPrintBadges.usrInteractiveControl)item).Tag != null && ((PelneliaPrintBadges.usrInteractiveControl)item).Tag is ChampInfo && ((ChampInfo)((PelneliaPrintBadges.usrInteractiveControl)item).Tag).ChampId == ((ChampInfo)dataGridViewInfos.Items[e.Index].Tag).ChampId)
                                    list.Add(((PelneliaPrintBadges.usrInteractiveControl)item));
                            }
                        }
                        foreach (var item in list)
                            this.panelModele.Controls.Remove(item);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs on both showing and hiding. It refreshes the label check mark from the selected
        /// control, or shows a message when nothing is selected.
        /// </summary>
        private void contextMenuStrip1_VisibleChanged(object sender, EventArgs e)
        {

            if (objActuel != null)
            {
                StripMenuItemLibelleAffichage.Checked = objActuel.estNeAffichageLibelle;
            }
            else
                MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The check mark and the control's flag are flipped together. A checked entry means the
        /// control is marked not to show its label.
        /// </summary>
        private void StripMenuItemLibelleAffichage_Click(object sender, EventArgs e)
        {
            if (objActuel != null)
            {
                StripMenuItemLibelleAffichage.Checked = !StripMenuItemLibelleAffichage.Checked;
                objActuel.estNeAffichageLibelle = StripMenuItemLibelleAffichage.Checked;
            }
            else
                MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Runs the control's own colour action. A result that is not Transparent clears the
        /// transparency flag, which the transparent entry below sets.
        /// </summary>
        private void personaliséToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (objActuel != null)
                {
                    objActuel.OnColeurFone();
                    if (objActuel.BackColor.Name != "Transparent")
                        objActuel.estTransparent = false;
                }
                else
                    MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                string str = ex.ToString();
            }
        }

        /// <summary>
        /// Makes the selected control's background transparent and records it in the flag the
        /// control keeps.
        /// </summary>
        private void couleurDuFondTransparentToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                if (objActuel != null)
                {
                    objActuel.BackColor = System.Drawing.Color.Transparent;
                    objActuel.estTransparent = true;
                }
                else
                    MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                string str = ex.ToString();
            }
        }

        /// <summary>
        /// These check marks belong to the shared menu, not to each control. The alignment is
        /// applied on every click, so clicking "Centré" twice leaves it unchecked while the text
        /// stays centred.
        /// </summary>
        private void centerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (objActuel != null)
            {
                centerToolStripMenuItem.Checked = !centerToolStripMenuItem.Checked;
                if (centerToolStripMenuItem.Checked)
                {
                    gaucheToolStripMenuItem.Checked = false;
                    droiteToolStripMenuItem.Checked = false;
                }
                objActuel.labelText.TextAlign = ContentAlignment.MiddleCenter;
            }
            else
                MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Same pattern as the centred entry: it toggles its own mark, clears the other two when
        /// checked, and always aligns the text left.
        /// </summary>
        private void gaucheToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (objActuel != null)
            {
                gaucheToolStripMenuItem.Checked = !gaucheToolStripMenuItem.Checked;
                if (gaucheToolStripMenuItem.Checked)
                {
                    centerToolStripMenuItem.Checked = false;
                    droiteToolStripMenuItem.Checked = false;
                }
                objActuel.labelText.TextAlign = ContentAlignment.MiddleLeft;
            }
            else
                MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Same pattern as the centred entry: it toggles its own mark, clears the other two when
        /// checked, and always aligns the text right.
        /// </summary>
        private void droiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (objActuel != null)
            {
                droiteToolStripMenuItem.Checked = !droiteToolStripMenuItem.Checked;
                if (droiteToolStripMenuItem.Checked)
                {
                    centerToolStripMenuItem.Checked = false;
                    gaucheToolStripMenuItem.Checked = false;
                }
                objActuel.labelText.TextAlign = ContentAlignment.MiddleRight;
            }
            else
                MessageBox.Show("Please select an item", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
