/*
 * Renders one badge print model onto a WinForms panel and prints or previews it. SetModele is the
 * entry point: it reloads the badge's field values from the badge service when none are loaded and
 * builds the field list. RefreshModel then rebuilds Pnl from the model XML, sizing it by
 * orientation, applying its background and adding one label or picture box per element. Labels
 * take their text from the badge and the field list, and picture boxes show the downloaded photo
 * or a generated QR code of the badge number. Print and Apercu hand the finished Pnl to
 * FormPrinting, so SetModele must run first.
 */
using ControlLibraryPrintBadge;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using PrintForm;
using QRCoder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using static PrintForm.FormPrinting;

namespace PRIDETRO
{
    public partial class PanelModel : UserControl
    {
        /// <summary>
        /// Used only to reload a badge whose ChampInfoBadge list is empty, fetched again by its
        /// badge number.
        /// </summary>
        private readonly BadgeService _badgeService = new BadgeService(OptimaEEContext.Api);
        /// <summary>
        /// Panel holding the rendered badge; SetModele replaces it on each call, and Print and
        /// Apercu read it.
        /// </summary>
        private Panel Pnl = new Panel();
        private Badge badge = new Badge();
        /// <summary>
        /// Supplies the localized "SelectModel" and "str_erreur" message strings, read from
        /// FormModele's resources.
        /// </summary>
        private ComponentResourceManager resources = new ComponentResourceManager(typeof(FormModele));
        public static string imprimanteName = "";
        /// <summary>
        /// Field list built by GetChampsInfos with the fixed negative ids in front; RefreshElement
        /// looks captions up here by ChampId.
        /// </summary>
        private List<ChampInfo> champInfos;
        #region "Main"
        public PanelModel()
        {
            InitializeComponent();
        }
        public void SetModele(Badge badge, PrintModel modele, XElement objets, List<ChampInfo> champInfos)
        {
            this.badge = badge;
            // A badge with no field values yet is fetched again by number, so custom fields in the
            // default case of RefreshElement can find their values.
            if (badge != null && badge.ChampInfoBadge.Count() == 0)
            {
                var badgeAPI = this._badgeService.GetBadgeByNumero(badge.BadgeNumber);
                badge.ChampInfoBadge = badgeAPI.ChampInfoBadge;
            }
            // ToList passes a copy, so the inserts made by GetChampsInfos leave the caller's list
            // untouched.
            this.champInfos = GetChampsInfos(champInfos.ToList());

            // A missing badge or model shows a localized error and leaves the previous panel in
            // place.
            if (badge == null || modele == null)
            {
                System.Windows.MessageBox.Show(resources.GetString("SelectModel"), resources.GetString("str_erreur"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }
            // The old panel is removed and a new one built, so calling SetModele again never
            // stacks elements from an earlier model.
            if (Pnl != null) this.Controls.Remove(Pnl);
            this.Pnl = new Panel();
            // Pnl is filled before it is added, then this control takes the panel's size, e.g. 340
            // by 211 for orientation 0.
            RefreshModel(objets);
            this.Controls.Add(Pnl);
            this.Width = Pnl.Width;
            this.Height = Pnl.Height;

        }
        /// <summary>
        /// Puts the fixed pseudo fields in front of the given list, each with a negative ChampId
        /// and a caption translated into the configured language, and returns the same list
        /// instance it was given.
        /// </summary>
        public static List<ChampInfo> GetChampsInfos(List<ChampInfo> infosComplémentaire)
        {
            Translate translate = new Translate(Tools.GetConfigByKey("langue"));
            ChampInfo champNom = new ChampInfo()
            {
                Libelle = translate.GetString("FreeText"),
                ChampId = -10,
            };
            // Each entry is inserted at index 0, so the last one inserted ends up first: the final
            // order is -1, -2, -3, -4, -6, -5, -10, then the passed entries.
            infosComplémentaire.Insert(0, champNom);

            ChampInfo champPhoto = new ChampInfo()
            {
                Libelle = translate.GetString("Photo"),
                ChampId = -5,
            };
            infosComplémentaire.Insert(0, champPhoto);

            ChampInfo champQRCode = new ChampInfo()
            {
                Libelle = translate.GetString("QR_Code"),
                ChampId = -6,
            };
            infosComplémentaire.Insert(0, champQRCode);

            ChampInfo champId = new ChampInfo()
            {
                Libelle = translate.GetString("FormMain.labelNumeroBadge"),
                ChampId = -4,
            };
            infosComplémentaire.Insert(0, champId);

            ChampInfo champNomPrenom = new ChampInfo()
            {
                Libelle = translate.GetString("LastFirstName"),
                ChampId = -3,
            };
            infosComplémentaire.Insert(0, champNomPrenom);

            ChampInfo champPrenom = new ChampInfo()
            {
                Libelle = translate.GetString("FormMain.labelPrenom"),
                ChampId = -2,
            };
            infosComplémentaire.Insert(0, champPrenom);

            ChampInfo champNom1 = new ChampInfo()
            {
                Libelle = translate.GetString("FormMain.labelNom"),
                ChampId = -1,
            };
            infosComplémentaire.Insert(0, champNom1);

            return infosComplémentaire;
        }
        /// <summary>
        /// Returns an in-memory copy of the image and closes the response, so no connection stays
        /// held. Image.FromStream keeps that copy for the image's lifetime.
        /// </summary>
        public Stream GetBitmapImage(string url)
        {
            var bitmapRequest = (HttpWebRequest)WebRequest.Create(url);
            bitmapRequest.AllowWriteStreamBuffering = true;

            using (var bitmapResponse = (HttpWebResponse)bitmapRequest.GetResponse())
            {
                var copie = new MemoryStream();
                bitmapResponse.GetResponseStream().CopyTo(copie);
                copie.Position = 0;
                return copie;
            }
        }
        /// <summary>
        /// The parameter hides the static field of the same name; an empty name falls back to the
        /// system default printer.
        /// </summary>
        public void Print(string imprimanteName)
        {
            try
            {

                // Failures anywhere in setup or printing are shown in a message box with the
                // localized error title, not rethrown.
                FormPrinting impression = new FormPrinting(this.Pnl, true, false);

                // A width over 300 means the 340 by 211 landscape layout, so it prints landscape;
                // the 211 wide portrait layout prints portrait.
                if (this.Pnl.Width > 300) impression.Orientation = OrientationENum.Landscape;
                else impression.Orientation = OrientationENum.Portrait;

                // If getDefaultPrint also fails it returns an empty name, and FormPrinting
                // receives that.
                if (imprimanteName == "")
                    imprimanteName = getDefaultPrint();
                impression.PrintPreview = false;
                impression.NomPrint = imprimanteName;

                impression.Print();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Same setup as Print but with preview on, the third constructor argument true and no
        /// printer name; Pnl.Top is reset to 0 before the panel is handed over.
        /// </summary>
        public void Apercu()
        {
            try
            {
                FormPrinting impression = new FormPrinting(this.Pnl, true, true);

                this.Pnl.Top = 0;
                if (this.Pnl.Width > 300) impression.Orientation = OrientationENum.Landscape;
                else impression.Orientation = OrientationENum.Portrait;

                impression.PrintPreview = true;

                impression.Print();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, resources.GetString("str_erreur"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Reads the printer name from a new PrintDocument's settings, which name the system
        /// default printer; any exception yields an empty string.
        /// </summary>
        public static string getDefaultPrint()
        {
            try
            {
                System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();

                return pd.PrinterSettings.PrinterName;
            }
            catch
            {
            }

            return "";
        }
        /// <summary>
        /// Sets the panel background from the model root: a non-empty BackgroundImage attribute
        /// wins, and backgroundColor is used only when it is absent.
        /// </summary>
        private void RefreshPanelModele(XElement objets)
        {
            // Any failure, such as a failed download or a bad colour string, is swallowed and the
            // panel keeps its default look.
            try
            {
                if (objets.Attribute("BackgroundImage") != null && objets.Attribute("BackgroundImage").Value != "")
                {
                    string originalUrl = objets.Attribute("BackgroundImage").Value;

                    string url = OptimaEEContext.Host;

                    // A path containing ".." keeps only the text between the first and second
                    // "..", e.g. "../img/a.png" becomes Scheme + Host + "/img/a.png"; other values
                    // are appended to Scheme + Host as they are.
                    if (originalUrl.Contains(".."))
                    {
                        originalUrl = OptimaEEContext.Scheme + url + originalUrl.Split(new string[] { ".." }, StringSplitOptions.None)[1];
                    }
                    else
                        originalUrl = OptimaEEContext.Scheme + url + originalUrl;


                    var stream = this.GetBitmapImage(originalUrl);
                    Pnl.BackgroundImage = Image.FromStream(stream);
                }
                else if (objets.Attribute("backgroundColor") != null && objets.Attribute("backgroundColor").Value != "")
                {
                    int color = 0;
                    // A value that is not an integer leaves the panel colour unchanged.
                    bool parse = int.TryParse(objets.Attribute("backgroundColor").Value, out color);
                    if (parse)
                    {
                        // Negative values are made positive before formatting, e.g. -255 is used
                        // as 255.
                        if (color < 0)
                            color = color * -1;

                        // The RGB value is written as six hex digits with leading zeros for
                        // FromHtml. For example, 255 gives "#0000ff" and 65280 gives "#00ff00".
                        string colorHex = "#" + String.Format("{0:x6}", color);

                        Color c = ColorTranslator.FromHtml(colorHex);
                        Pnl.BackColor = c;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Rebuilds Pnl's contents from the model XML; the panel must already be new and empty, as
        /// SetModele provides.
        /// </summary>
        private void RefreshModel(XElement objets)
        {

            // Size is set first because RefreshElement compares each label's position with the
            // panel's width and height. A missing or non-numeric orientation attribute throws
            // here, outside the per-element catch.
            EstChangerOrientation(int.Parse(objets.Attribute("orientation").Value));
            RefreshPanelModele(objets);

            ElementModel element;
            // Each element is handled in its own try block, so a bad element shows its message and
            // the rest still render; elements without an id attribute are skipped.
            foreach (XElement elementXML in objets.Elements("element"))
            {
                try
                {
                    if (elementXML.Attribute("id") != null)
                    {
                        switch (elementXML.Attribute("id").Value)
                        {
                            // image1 replaces the panel background, overriding any set by
                            // RefreshPanelModele, and the raw stored path is kept in the image's
                            // Tag.
                            case "image1":
                                if (elementXML.Element("image") != null)
                                {
                                    if (elementXML.Element("image").Value != "")
                                    {
                                        string originalUrl = elementXML.Element("image").Value;

                                        string url = OptimaEEContext.Host;

                                        // Same URL rule as in RefreshPanelModele.
                                        if (originalUrl.Contains(".."))
                                            originalUrl = OptimaEEContext.Scheme + url + originalUrl.Split(new string[] { ".." }, StringSplitOptions.None)[1];
                                        else
                                            originalUrl = OptimaEEContext.Scheme + url + originalUrl;

                                        var stream1 = this.GetBitmapImage(originalUrl);
                                        Pnl.BackgroundImage = Image.FromStream(stream1);
                                        Pnl.BackgroundImage.Tag = elementXML.Element("image").Value;
                                    }
                                }
                                break;

                            // Both ids produce the badge photo.
                            case "imagePhotoUsager":
                            case "pictureBoxPhoto":
                                RefreshPictureBox(elementXML);
                                break;

                            case "pictureBoxQRCode":
                                RefreshPictureBoxQRCode(elementXML);
                                break;

                            default:
                                // Other ids are parsed into an ElementModel; its libelle can still
                                // mark it as a photo or QR code, and otherwise it becomes a text
                                // label.
                                element = ElementModel.GetElementModele(elementXML);
                                if (element.libelle == "pictureBoxPhoto")
                                {
                                    RefreshPictureBox(elementXML);
                                }
                                else if (element.libelle == "pictureBoxQRCode")
                                {
                                    RefreshPictureBoxQRCode(elementXML);
                                }
                                else
                                {
                                    RefreshElement(element);
                                }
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
        /// Adds a picture box at the element's position and size and loads the badge photo from its
        /// URL; a missing or failing photo still leaves the empty box on the panel.
        /// </summary>
        private void RefreshPictureBox(XElement element)
        {
            PictureBox pictureBox = new PictureBox();

            // Coordinates are stored with "." as the decimal separator, read with the invariant
            // culture. The float value is truncated toward zero when cast to int.
            pictureBox.Left = (int)float.Parse(element.Element("x").Value, System.Globalization.CultureInfo.InvariantCulture);
            pictureBox.Top = (int)float.Parse(element.Element("y").Value, System.Globalization.CultureInfo.InvariantCulture);
            pictureBox.Width = (int)float.Parse(element.Element("width").Value, System.Globalization.CultureInfo.InvariantCulture);
            pictureBox.Height = (int)float.Parse(element.Element("height").Value, System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                if (badge.Picture != null && badge.Picture != null)
                {
                    Stream streamimagePhotoUsager = GetBitmapImage(badge.Picture);
                    pictureBox.Image = Image.FromStream(streamimagePhotoUsager);
                }
            }
            catch { }

            Pnl.Controls.Add(pictureBox);
        }
        /// <summary>
        /// Adds a transparent picture box showing a QR code of the badge number; if generation
        /// fails the box stays empty but is still added.
        /// </summary>
        private void RefreshPictureBoxQRCode(XElement element)
        {
            PictureBox pictureBox = new PictureBox();

            pictureBox.Left = (int)float.Parse(element.Element("x").Value, System.Globalization.CultureInfo.InvariantCulture);
            pictureBox.Top = (int)float.Parse(element.Element("y").Value, System.Globalization.CultureInfo.InvariantCulture);
            pictureBox.Width = (int)float.Parse(element.Element("width").Value, System.Globalization.CultureInfo.InvariantCulture);
            pictureBox.Height = (int)float.Parse(element.Element("height").Value, System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                pictureBox.BackgroundImage = (Image)GeneratorQRCode(this.badge.BadgeNumber.ToString(), pictureBox.Height);
                // The generated bitmap is larger than the box, so it is scaled down to fit.
                pictureBox.BackgroundImageLayout = ImageLayout.Zoom;
            }
            catch { }

            pictureBox.BackColor = System.Drawing.Color.Transparent;
            Pnl.Controls.Add(pictureBox);
        }
        /// <summary>
        /// Builds one label per element: the text comes from the badge by the element's champInfoId
        /// and the style from elementLabel; any failure shows its message and no label is added.
        /// </summary>
        private void RefreshElement(ElementModel elementModel)
        {
            try
            {
                Label labelNew = new Label();
                // SingleOrDefault throws when two entries share the id; the catch below reports
                // it, so no label is added for that element.
                var champInfo = this.champInfos.SingleOrDefault(x => x.ChampId == elementModel.champInfoId);

                // For every id except -10, a listed field's caption replaces the element's stored
                // caption.
                if (elementModel.champInfoId != -10)
                    if (champInfo != null) elementModel.libelle = champInfo.Libelle;

                switch (elementModel.champInfoId)
                {
                    // Fixed ids -1 to -4 map to name, surname, both joined by a space, and badge
                    // number. With EstAffichage 1 the caption is prefixed, e.g. caption "Name" and
                    // Name "X" give "Name : X"; the += also stores that text back in libelle.
                    case -1:
                        if (elementModel.elementLabel.EstAffichage == 1)
                            labelNew.Text = elementModel.libelle += " : " + this.badge.Name;
                        else
                            labelNew.Text = this.badge.Name;
                        break;

                    case -2:
                        if (elementModel.elementLabel.EstAffichage == 1)
                            labelNew.Text = elementModel.libelle += " : " + this.badge.Surname;
                        else
                            labelNew.Text = this.badge.Surname;
                        break;

                    case -3:
                        if (elementModel.elementLabel.EstAffichage == 1)
                            labelNew.Text = elementModel.libelle += " : " + this.badge.Name + " " + this.badge.Surname;
                        else
                            labelNew.Text = this.badge.Name + " " + this.badge.Surname;
                        break;

                    case -4:
                        if (elementModel.elementLabel.EstAffichage == 1)
                            labelNew.Text = elementModel.libelle += " : " + this.badge.BadgeNumber.ToString();
                        else
                            labelNew.Text = this.badge.BadgeNumber.ToString();
                        break;
                    // Free text shows the element's InfoBulle and ignores EstAffichage.
                    case -10:
                        labelNew.Text = elementModel.elementLabel.InfoBulle;
                        break;
                    default:
                        int idChampToChange = elementModel.champInfoId;
                        // Other ids, including the listed custom fields, take their value from the
                        // badge's own field values; both the value and the listed field must exist
                        // for a value to be shown.
                        var champInfoBadge = this.badge.ChampInfoBadge.SingleOrDefault(x => x.ChampId == idChampToChange);
                        if (champInfoBadge != null && champInfo != null)
                        {
                            if (elementModel.elementLabel.EstAffichage == 1)
                                labelNew.Text = champInfo.Libelle + " : " + champInfoBadge.Valeur;
                            else
                                labelNew.Text = champInfoBadge.Valeur;
                        }
                        else
                        {
                            // Without a listed field, the caption stored with the element is shown.
                            if (elementModel.elementLabel.EstAffichage == 1)
                                labelNew.Text = elementModel.libelle;
                        }
                        break;
                }

                labelNew.Location = new System.Drawing.Point(elementModel.localX, elementModel.localY);

                // A position past the panel's right or bottom edge, e.g. Y 250 on the 211 high
                // landscape panel, moves the label to (9, 12).
                if (labelNew.Location.Y > Pnl.Height || labelNew.Location.X > Pnl.Width)
                    labelNew.Location = new System.Drawing.Point(9, 12);

                labelNew.Width = elementModel.width;
                labelNew.Height = elementModel.height;

                // A non-empty BackColorA selects the ARGB style format; otherwise the hex colour
                // format with fontFamily and fontSize below is used.
                if (elementModel.elementLabel.BackColorA != "")
                {
                    try
                    {
                        // Opaque white, ARGB 255,255,255,255 with Name "ffffffff", is turned
                        // transparent. Bad colour parts are ignored and the default back colour
                        // stays.
                        labelNew.BackColor = System.Drawing.Color.FromArgb(int.Parse(elementModel.elementLabel.BackColorA), int.Parse(elementModel.elementLabel.BackColorR), int.Parse(elementModel.elementLabel.BackColorG), int.Parse(elementModel.elementLabel.BackColorB));
                        if (labelNew.BackColor.Name == "ffffffff")
                        {
                            labelNew.BackColor = System.Drawing.Color.Transparent;
                        }
                    }
                    catch { }

                    // "0" or empty leaves the default text colour; any other value is read as a
                    // packed ARGB integer.
                    if (elementModel.elementLabel.ForeColor != "" && elementModel.elementLabel.ForeColor != "0")
                        labelNew.ForeColor = System.Drawing.Color.FromArgb(int.Parse(elementModel.elementLabel.ForeColor));

                    if (elementModel.elementLabel.Name != "")
                    {
                        // The stored size uses ".", which is swapped for the current culture's
                        // separator before parsing, e.g. "8.25" becomes "8,25" under a comma
                        // culture.
                        string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        // Style, unit, character set and vertical flag are stored as strings and
                        // cast to their GDI+ types; a parse failure throws to the outer catch.
                        labelNew.Font = new System.Drawing.Font(new FontFamily(elementModel.elementLabel.Name), float.Parse(elementModel.elementLabel.Size.Replace(".", decimalSeparator)), (FontStyle)int.Parse(elementModel.elementLabel.Style), (GraphicsUnit)int.Parse(elementModel.elementLabel.Unit), byte.Parse(elementModel.elementLabel.GdiCharSet), bool.Parse(elementModel.elementLabel.GdiVerticalFont));
                    }

                    // Alignments other than these three keep the Label default.
                    if (elementModel.elementLabel.TextAlign == "MiddleCenter")
                        labelNew.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    else if (elementModel.elementLabel.TextAlign == "MiddleLeft")
                        labelNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    else if (elementModel.elementLabel.TextAlign == "MiddleRight")
                        labelNew.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                }
                else
                {

                    // A decimal RGB value formatted as hex, as with the panel colour.
                    if (elementModel.elementLabel.backgroundColor != "")
                    {
                        // Uses the same six-digit hex form as the panel background colour. A value
                        // of 0 gives "#000000".
                        string colorHex = "#" + String.Format("{0:x6}", long.Parse(elementModel.elementLabel.backgroundColor));

                        Color c = ColorTranslator.FromHtml(colorHex);
                        labelNew.BackColor = c;
                    }

                    // "000", as well as an empty value, leaves the default text colour.
                    if (elementModel.elementLabel.color != "" && elementModel.elementLabel.color != "000")
                    {
                        string colorHex = "#" + String.Format("{0:x6}", long.Parse(elementModel.elementLabel.color));

                        Color c = ColorTranslator.FromHtml(colorHex);
                        labelNew.ForeColor = c;
                    }

                    // Here the size is parsed with the current culture as stored, without the
                    // separator swap of the other branch.
                    labelNew.Font = new System.Drawing.Font(new FontFamily(elementModel.elementLabel.fontFamily), float.Parse(elementModel.elementLabel.fontSize));

                    if (elementModel.elementLabel.TextAlign == "MiddleCenter")
                        labelNew.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    else if (elementModel.elementLabel.TextAlign == "MiddleLeft")
                        labelNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    else if (elementModel.elementLabel.TextAlign == "MiddleRight")
                        labelNew.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                }

                Pnl.Controls.Add(labelNew);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Encodes the badge number with the highest error correction level, drawing 20 pixels per
        /// module in black on white with no quiet zone.
        /// </summary>
        public Bitmap GeneratorQRCode(string numeroBadge, int maxHeight)
        {
            QRCodeGenerator _qrCode = new QRCodeGenerator();
            QRCodeData _qrCodeData = _qrCode.CreateQrCode(numeroBadge, QRCodeGenerator.ECCLevel.H);
            QRCode qrCode = new QRCode(_qrCodeData);
            Bitmap qrCodeImage = qrCode.GetGraphic(20, Color.Black, Color.White, false);

            return qrCodeImage;
        }
        /// <summary>
        /// Orientation 0 gives the 340 by 211 landscape panel, matching the control's designer
        /// size; any other value gives 211 by 340, and both are placed at the origin.
        /// </summary>
        private void EstChangerOrientation(int orientation)
        {
            if (orientation == 0)
            {
                this.Pnl.Width = 340;
                this.Pnl.Height = 211;
                this.Pnl.Left = 0;
                this.Pnl.Top = 0;
            }
            else
            {
                this.Pnl.Width = 211;
                this.Pnl.Height = 340;
                this.Pnl.Left = 0;
                this.Pnl.Top = 0;
            }
        }
        #endregion
    }
}
