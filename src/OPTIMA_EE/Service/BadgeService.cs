/*
 * Badge, group, company and fingerprint operations against the server, all routed through the
 * shared OptimaApiService, which supplies the scheme, host and token. Badges that are read pass
 * through ComputeBadgeModel, which turns finger ids into FingerPrint objects, removes duplicate
 * custom fields and sets the photo URL. Writes post a request object and return the boolean the
 * server sends back. DeleteBadge and DeleteFingerPrint catch failures, trace them and return
 * false. Other methods let the API layer's exceptions through, and that layer has already raised
 * its disconnection event by then.
 */
using OPTIMA_EE.Model;
using Newtonsoft.Json;
using PRIDETRO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OPTIMA_EE.Service
{
    public class BadgeService
    {
        private readonly OptimaApiService _api;

        public BadgeService(OptimaApiService api)
        {
            _api = api;
        }

        internal List<ChampInfo> GetChampInfos()
        {
            return _api.Get<List<ChampInfo>>("optimaClient/encodEnrol/ChampInfos");
        }


        /// <summary>
        /// Posts the paging query. Every badge in the page goes through ComputeBadgeModel, because
        /// the server sends only finger ids, not FingerPrint objects.
        /// </summary>
        internal PageResult<Badge> GetBadges(Pagination request)
        {
            var result = _api.Post< PageResult<Badge>>("optimaClient/encodEnrol/Badges", request);
            foreach(var item in result.Result)
            {
                ComputeBadgeModel(item);
            }
            return result;
        }
        internal List<Groupe> GetGroupes()
        {
            return _api.Get<List<Groupe>>("optimaClient/encodEnrol/Groupes");
        }

        public List<Societe> GetSociétés()
        {
            return _api.Get<List<Societe>>("optimaClient/encodEnrol/Societes");
        }
        public List<PlageHoraire> GetPlagesHorairesUtilisateurs()
        {
            return _api.Get<List<PlageHoraire>>("optimaClient/encodEnrol/PlageHoraire");
        }

        /// <summary>
        /// Returns the server's record completed by ComputeBadgeModel; a null result from Get is
        /// passed through unchanged.
        /// </summary>
        internal Badge GetBadgeByNumero(long numeroBadge)
        {
            var result = _api.Get<Badge>("optimaClient/encodEnrol/Badges/" + numeroBadge);
            ComputeBadgeModel(result);
            return result;
        }

        /// <summary>
        /// Read-modify-write. The current record is fetched and only name, surname, group, status,
        /// validity dates and companies are overwritten. Finger ids, custom fields and other
        /// members go back exactly as the server sent them. The fetched record does not pass
        /// through ComputeBadgeModel.
        /// </summary>
        internal bool UpdateBadge(Badge badge)
        {

            var existingBadge = _api.Get<Badge>("optimaClient/encodEnrol/Badges/" + badge.BadgeNumber);
            existingBadge.Name = badge.Name;
            existingBadge.Surname = badge.Surname;
            existingBadge.GroupeId = badge.GroupeId;
            existingBadge.StatusId = badge.StatusId;
            existingBadge.DateDebutValidite  = badge.DateDebutValidite ;
            existingBadge.DateFinValidite = badge.DateFinValidite;
            existingBadge.SocieteIds = badge.SocieteIds;
            return _api.Post<bool>("optimaClient/encodEnrol/UpdateBadge", existingBadge);
        }

        public bool UpdateNumeroSerieBadge(long numeroBadge, long numeroSerie, bool estEncodé)
        {
            var req = new UpdateNumeroSerieRequest
            {
                NumeroBadge = numeroBadge,
                NumeroSerie = numeroSerie,
                EstEncoder = estEncodé
            };
                
            return _api.Post<bool>("optimaClient/encodEnrol/UpdateNumeroSerieBadge", req);

        }
        public bool AddBadges(AddBadgesRequest request)
        {

            return _api.Post<bool>("optimaClient/encodEnrol/AddBadges", request);

        }

        /// <summary>
        /// Only the badge's current number is read; the server receives the old and new numbers.
        /// </summary>
        public bool ChangedBadgeId(Badge badge, long badgeNumber)
        {
            UpdateNumeroRequest request = new UpdateNumeroRequest
            {
                BadgeNumberOld = badge.BadgeNumber,
                BadgeNumberNew = badgeNumber
            };
            return _api.Post<bool>("optimaClient/encodEnrol/ChangedBadgeId", request);
           
        }

        /// <summary>
        /// Uses the resources/badge path, unlike the other badge endpoints. Any failure is traced
        /// and reported as false.
        /// </summary>
        public bool DeleteBadge(string numéroBadge)
        {
                try
                {

                    this._api.Delete("optimaClient/resources/badge/" + numéroBadge);
                }
                catch (Exception ex)
                {
                    TraceErreur.TracerErreur(ex);
                    return false;
                }

                return true;
           

        }

        /// <summary>
        /// Rejects an unset finger, packs the template with ModifyFingerPrint, writes it as
        /// comma-separated decimals and posts it with enroller type 0.
        /// </summary>
        internal bool AddFingerPrint(FingerPrint fingerPrint)
        {
            try
            {
                // default(Fingers) is 0, which no Fingers member uses, so a FingerPrint whose
                // Finger was never set is refused here.
                if (fingerPrint.Finger == default(Fingers))
                    throw new Exception("Finger is required.");


                // A 300-byte template gives "2,44,1," followed by the template bytes and zero
                // padding: 384 numbers in all.
                string empreinte = "";
                foreach (var item in ModifyFingerPrint(fingerPrint.Template))
                {
                    empreinte += item + ",";
                }
                // Removes the comma left after the last number.
                empreinte = empreinte.TrimEnd(new char[] { ',' });
                AddFingerPrintRequest request = new AddFingerPrintRequest {
                    NumeroBadge = fingerPrint.BadgeNumber,
                    Empreinte = empreinte,
                    DoigtId = (int)fingerPrint.Finger,
                    TypeEnroleur = 0
                };

                return _api.Post<bool>("optimaClient/encodEnrol/AddFingerPrint", request);
                
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Takes the finger as a raw int; any exception, including the check below, is traced and
        /// returned as false.
        /// </summary>
        internal bool DeleteFingerPrint(Badge badge, int fingerPrint)
        {
                try
                {
                    // 0 means no finger. The exception is caught just below, so the call returns
                    // false.
                    if (fingerPrint == 0)
                        throw new Exception("Finger is required.");
                    // The path is the badge number, a fixed 0 and the finger id, so badge 1234
                    // with finger 7 gives .../DeleteFingerPrint/1234/0/7.
                    var api = "optimaClient/encodEnrol/DeleteFingerPrint/" + badge.BadgeNumber + "/0/" + fingerPrint;
                    this._api.Delete(api);
                }
                catch (Exception ex)
                {
                    TraceErreur.TracerErreur(ex);
                    return false;
                }
                return true;
            
        }

        /// <summary>
        /// Builds a fixed 384-byte buffer. Byte 0 is 0x02, bytes 1 and 2 hold the length low byte
        /// first, the template starts at byte 3 and the remaining bytes stay zero.
        /// </summary>
        private static byte[] ModifyFingerPrint(byte[] fingerPrint)
        {
            try
            {
                var buf = new byte[384];
                buf[0] = 0x02;
                // A length of 300 gives 300 & 0xFF = 44 here and 300 / 256 = 1 in the next byte,
                // since 44 + 1×256 = 300.
                buf[1] = (byte)(fingerPrint.Length & 0xFF);
                buf[2] = (byte)(fingerPrint.Length / 256);
                Array.Copy(fingerPrint, 0, buf, 3, fingerPrint.Length);
                return buf;
            }
            catch
            {
                // Any failure returns null, such as a template longer than the 381 bytes left
                // after the header.
                return null;
            }
        }


        /// <summary>
        /// Completes a badge read from the server in place.
        /// </summary>
        private static void ComputeBadgeModel(Badge badge)
        {
            // Get returns null on a 500 reply; such a badge is left as it is.
            if (badge == null)
                return;

            // Only the finger is known at this point, so Template stays null on the FingerPrint
            // created here.
            if (badge.doigtEmpreinte1.HasValue && badge.doigtEmpreinte1.Value > 0)
            {
                badge.FingerPrint1 = new FingerPrint
                {
                    BadgeNumber = badge.BadgeNumber,
                    Finger = (Fingers)badge.doigtEmpreinte1.Value
                };
            }

            if (badge.doigtEmpreinte2.HasValue && badge.doigtEmpreinte2.Value > 0)
            {
                badge.FingerPrint2 = new FingerPrint
                {
                    BadgeNumber = badge.BadgeNumber,
                    Finger = (Fingers)badge.doigtEmpreinte2.Value
                };
            }

            // Distinct for similar CHAMP
            badge.ChampInfoBadge = badge.ChampInfoBadge.GroupBy(x => x.ChampId).Select(x => x.FirstOrDefault()).ToList();


            // Photo URL built from OptimaEEContext's scheme and host: badge 1234 points to
            // /SFXNet/photos/Badge_1234.jpg. The file's existence is not checked.
            badge.Picture = $@"{OptimaEEContext.Scheme}{OptimaEEContext.Host}/SFXNet/photos/Badge_{badge.BadgeNumber}.jpg";
        }
    }
}
