/*
 * Runs the badge service against the shared test server: searching, sorting and paging the list,
 * adding series of numbers, lookup by number, editing, renumbering, deleting, attaching and
 * removing fingerprints, and recording an encoded card's serial number. Each test starts logged in
 * as admin. The tests rely on badges 1001 to 1004 already existing. Each test that creates badges
 * uses its own number range (3000, 3150, 3200, 3300, 3400), so tests sharing the one server never
 * touch each other's badges. Serie builds the requests that add those ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPTIMA_EE;
using OPTIMA_EE.Model;
using OPTIMA_EE.Service;
using Xunit;

namespace OptimaEE.Tests
{
    /// <summary>
    /// The xUnit collection gives every class marked "server" the same ServerFixture and keeps
    /// those classes from running in parallel, because they change data on one shared server.
    /// </summary>
    [Collection("server")]
    public class BadgeTests
    {
        private readonly ServerFixture fixture;
        /// <summary>
        /// The service is built on the static OptimaEEContext.Api, the same object whose
        /// authorization token the login tests read back, so it uses whatever session the admin
        /// login set up.
        /// </summary>
        private readonly BadgeService badges = new BadgeService(OptimaEEContext.Api);

        public BadgeTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            // xUnit creates a new instance for each test, so the admin login runs again before
            // every test.
            fixture.LoginAdmin();
        }

        /// <summary>
        /// Builds a request for quantite consecutive numbers starting at premier, each in group 1
        /// and company 1. For example, Serie(3000, 3) gives 3000, 3001 and 3002. A quantite of 0
        /// gives an empty request.
        /// </summary>
        private static AddBadgesRequest Serie(long premier, int quantite)
        {
            var request = new AddBadgesRequest();
            for (long i = premier; i < premier + quantite; i++)
                request.Badges.Add(new AddBadgeItem { NumeroBadge = i, GroupeId = 1, SocieteIds = new List<int> { 1 } });
            return request;
        }

        [Fact]
        public void ListingSearchesSortsAndPages()
        {
            // A lower-case term is expected to find "Dubois", so matching ignores case. Only badge
            // 1003 should match.
            var trouves = badges.GetBadges(new Pagination { SortBy = new[] { "nom", "prenom" }, Term = "dubois" });
            Assert.Equal(1003, Assert.Single(trouves.Result).BadgeNumber);

            // "100" matches the four numbers 1001 to 1004. At two rows per page that makes two
            // pages, and the first page sorted by name holds Bernard, then Dubois.
            var parNom = badges.GetBadges(new Pagination { SortBy = new[] { "nom", "prenom" }, Term = "100", RowsPerPage = 2 });
            Assert.Equal(2, parNom.PageCount);
            Assert.Equal(new[] { "Bernard", "Dubois" }, parNom.Result.Select(b => b.Name));

            // Pages count from 1: page 2 at two rows holds the third and fourth badges by number,
            // 1003 and 1004.
            var deuxieme = badges.GetBadges(new Pagination { SortBy = new[] { "numeroBadge" }, Term = "100", Page = 2, RowsPerPage = 2 });
            Assert.Equal(new long[] { 1003, 1004 }, deuxieme.Result.Select(b => b.BadgeNumber));
            Assert.Equal(Fingers.rightHandIndexFinger, deuxieme.Result.First().FingerPrint1.Finger);
            Assert.EndsWith("/SFXNet/photos/Badge_1003.jpg", deuxieme.Result.First().Picture);
        }

        [Fact]
        public void AddingASeriesRefusesAnExistingNumber()
        {
            Assert.True(badges.AddBadges(Serie(3000, 3)));
            Assert.NotNull(badges.GetBadgeByNumero(3002));

            // 3002 already exists from the first series, so the whole second series is refused.
            // The check below shows that 3003 was not created either: the call adds everything or
            // nothing.
            Assert.False(badges.AddBadges(Serie(3002, 2)));
            Assert.Null(badges.GetBadgeByNumero(3003));
        }

        [Fact]
        public void LearningLookupIsNullForAnUnknownCard()
        {
            Assert.Null(badges.GetBadgeByNumero(987654));
            Assert.Equal("Martin", badges.GetBadgeByNumero(1001).Name);
        }

        [Fact]
        public void EditingKeepsTheFieldsTheFormDoesNotShow()
        {
            // Serial number 999 is set on the object, yet the badge reads it back as 0.
            // UpdateBadge leaves the stored serial number alone, and only UpdateNumeroSerieBadge
            // changes it.
            Assert.True(badges.AddBadges(Serie(3150, 1)));
            Badge badge = badges.GetBadgeByNumero(3150);
            badge.Name = "Leroy";
            badge.Surname = "Paul";
            badge.GroupeId = 3;
            badge.SocieteIds = new List<int> { 2 };
            badge.DateDebutValidite = new DateTime(2027, 1, 1, 8, 0, 0);
            badge.DateFinValidite = new DateTime(2027, 12, 31, 18, 0, 0);
            badge.SerialNumber = 999;
            Assert.True(badges.UpdateBadge(badge));

            Badge relu = badges.GetBadgeByNumero(3150);
            Assert.Equal("Leroy", relu.Name);
            Assert.Equal(3, relu.GroupeId);
            Assert.Equal(new List<int> { 2 }, relu.SocieteIds);
            Assert.Equal(new DateTime(2027, 12, 31, 18, 0, 0), relu.DateFinValidite);
            Assert.Equal(0, relu.SerialNumber);
        }

        [Fact]
        public void RenumberingRefusesATakenNumber()
        {
            Assert.True(badges.AddBadges(Serie(3200, 2)));
            Badge badge = badges.GetBadgeByNumero(3200);
            // 3201 belongs to the same series, so the new number is refused. The free number 3250
            // is accepted, and the old number 3200 no longer resolves.
            Assert.False(badges.ChangedBadgeId(badge, 3201));
            Assert.True(badges.ChangedBadgeId(badge, 3250));
            Assert.Null(badges.GetBadgeByNumero(3200));
            Assert.NotNull(badges.GetBadgeByNumero(3250));
        }

        [Fact]
        public void DeletingRemovesTheBadge()
        {
            Assert.True(badges.AddBadges(Serie(3300, 1)));
            Assert.True(badges.DeleteBadge("3300"));
            Assert.Null(badges.GetBadgeByNumero(3300));
        }

        [Fact]
        public void FingerprintIsSentWithItsHeaderThenDeleted()
        {
            Assert.True(badges.AddBadges(Serie(3400, 1)));
            // The template holds 300 bytes counting 0, 1, … 255, then wrapping round to 0 … 43
            // through the byte cast.
            var template = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            Assert.True(badges.AddFingerPrint(new FingerPrint { BadgeNumber = 3400, Finger = Fingers.leftHandThumb, Template = template }));
            Assert.True(badges.AddFingerPrint(new FingerPrint { BadgeNumber = 3400, Finger = Fingers.rightHandPinky, Template = template }));

            // The server's copy is a comma-separated list of decimal bytes, found in the badge's
            // Empreintes array at the finger's enum value.
            var envoye = fixture.Serveur.Donnees.Badges.Single(b => b.BadgeNumber == 3400).Empreintes[(int)Fingers.leftHandThumb].Split(',').Select(byte.Parse).ToArray();
            Assert.Equal(384, envoye.Length);
            // The 384 bytes start with a 3-byte header: 2, then the length 300 split into a low
            // byte, 300 & 0xFF = 44, and a high byte, 300 / 256 = 1. The 300 template bytes
            // follow, and 81 more bytes fill the rest.
            Assert.Equal(new byte[] { 2, 300 & 0xFF, 300 / 256 }, envoye.Take(3));
            Assert.Equal(template, envoye.Skip(3).Take(300));

            Badge badge = badges.GetBadgeByNumero(3400);
            Assert.Equal(Fingers.leftHandThumb, badge.FingerPrint1.Finger);
            Assert.Equal(Fingers.rightHandPinky, badge.FingerPrint2.Finger);

            // Deleting the thumb empties FingerPrint1 but leaves FingerPrint2 where it was: the
            // slots do not shift up.
            Assert.True(badges.DeleteFingerPrint(badge, (int)Fingers.leftHandThumb));
            badge = badges.GetBadgeByNumero(3400);
            Assert.Null(badge.FingerPrint1);
            Assert.NotNull(badge.FingerPrint2);
        }

        [Fact]
        public void FingerIsRequired()
        {
            // Finger is left at its default, (Fingers)0. Adding is expected to throw exactly
            // System.Exception, and deleting with finger 0 returns false.
            Assert.Throws<Exception>(() => badges.AddFingerPrint(new FingerPrint { BadgeNumber = 1001, Template = new byte[10] }));
            Assert.False(badges.DeleteFingerPrint(new Badge { BadgeNumber = 1001 }, 0));
        }

        [Fact]
        public void EncodedCardSerialNumberIsRecorded()
        {
            // 0x0A000003 is 167772163 in decimal. The badge reads it back as its SerialNumber.
            Assert.True(badges.UpdateNumeroSerieBadge(1002, 0x0A000003, true));
            Assert.Equal(0x0A000003, badges.GetBadgeByNumero(1002).SerialNumber);
        }
    }
}
