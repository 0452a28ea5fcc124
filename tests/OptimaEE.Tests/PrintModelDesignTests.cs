using System.Collections.Generic;
using System.Drawing;
using System.Xml.Linq;
using ControlLibraryPrintBadge;
using OPTIMA_EE.Model;
using PelneliaPrintBadges;
using PRIDETRO;
using Xunit;

namespace OptimaEE.Tests
{
    public class PrintModelDesignTests
    {
        [Fact]
        public void FormModeleBuildsItsControls()
        {
            using (var form = new FormModele(new PrintModel(), null, new List<ChampInfo>()))
            {
                Assert.NotNull(form);
            }
        }
    }
}
