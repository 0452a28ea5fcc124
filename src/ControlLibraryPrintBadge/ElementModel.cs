using System.Globalization;
using System.Xml.Linq;

namespace ControlLibraryPrintBadge
{
    /// <summary>
    /// One &lt;element&gt; of a print model, as the designer and card printing read it back.
    /// </summary>
    public class ElementModel
    {
        public string libelle { get; set; }
        public int champInfoId { get; set; }
        public int localX { get; set; }
        public int localY { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public ElementLabel elementLabel { get; set; }

        /// <summary>
        /// A child that is absent reads as an empty string (older models lack the newer look),
        /// and as 0 for the numbers.
        /// </summary>
        public static ElementModel GetElementModele(XElement element)
        {
            return new ElementModel
            {
                libelle = Texte(element, "libelle"),
                champInfoId = Entier(element, "champInfoId"),
                localX = Entier(element, "x"),
                localY = Entier(element, "y"),
                width = Entier(element, "width"),
                height = Entier(element, "height"),
                elementLabel = new ElementLabel
                {
                    EstAffichage = Entier(element, "EstAffichage"),
                    InfoBulle = Texte(element, "InfoBulle"),
                    BackColorA = Texte(element, "BackColorA"),
                    BackColorR = Texte(element, "BackColorR"),
                    BackColorG = Texte(element, "BackColorG"),
                    BackColorB = Texte(element, "BackColorB"),
                    ForeColor = Texte(element, "ForeColor"),
                    Name = Texte(element, "Name"),
                    Size = Texte(element, "Size"),
                    Style = Texte(element, "Style"),
                    Unit = Texte(element, "Unit"),
                    GdiCharSet = Texte(element, "GdiCharSet"),
                    GdiVerticalFont = Texte(element, "GdiVerticalFont"),
                    TextAlign = Texte(element, "TextAlign"),
                    backgroundColor = Texte(element, "backgroundColor"),
                    color = Texte(element, "color"),
                    fontFamily = Texte(element, "fontFamily"),
                    fontSize = Texte(element, "fontSize")
                }
            };
        }

        private static string Texte(XElement element, string nom)
        {
            return element.Element(nom)?.Value ?? "";
        }

        /// <summary>Older models may hold decimals such as "12.5"; the fraction is dropped.</summary>
        private static int Entier(XElement element, string nom)
        {
            double valeur;
            return double.TryParse(Texte(element, nom), NumberStyles.Float, CultureInfo.InvariantCulture, out valeur) ? (int)valeur : 0;
        }
    }

    /// <summary>
    /// The label's look: the ARGB and font parts when BackColorA is set, else the older
    /// backgroundColor, color, fontFamily and fontSize.
    /// </summary>
    public class ElementLabel
    {
        public int EstAffichage { get; set; }
        public string InfoBulle { get; set; }
        public string BackColorA { get; set; }
        public string BackColorR { get; set; }
        public string BackColorG { get; set; }
        public string BackColorB { get; set; }
        public string ForeColor { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
        public string Style { get; set; }
        public string Unit { get; set; }
        public string GdiCharSet { get; set; }
        public string GdiVerticalFont { get; set; }
        public string TextAlign { get; set; }
        public string backgroundColor { get; set; }
        public string color { get; set; }
        public string fontFamily { get; set; }
        public string fontSize { get; set; }
    }
}
