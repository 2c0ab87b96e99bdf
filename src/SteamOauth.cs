using System;
using System.Linq;
using Steamworks;
using Obravel.Authorization.Base;
using Obravel.Logger;

namespace Obravel.Authorization.Steam
{
    /// <summary>
    /// Validates a client's encrypted app ticket against this game's app id and the claimed
    /// account, using the static key below.
    /// </summary>
    public class SteamOauth<T>: BaseOauth<T>
    {
        private const string RguKeyStr = "0000000000000000000000000000000000000000000000000000000000000000";
        public const int SteamAppId = 0;

        /// <summary>
        /// Runs once before first use, so the app id and key bytes are built only once.
        /// </summary>
        static SteamOauth()
        {
            AppIdT = new AppId_t {m_AppId = SteamAppId};
            RguKey = StringToByteArray(RguKeyStr);
        }

        public override string AppId { get { return SteamAppId.ToString(); } }

        private static readonly byte[] RguKey;
        private static readonly AppId_t AppIdT;

        /// <summary>
        /// Returns true only when decryption, the app check and the user check all pass; loginId
        /// must be a decimal 64-bit Steam ID.
        /// </summary>
        public override bool IsAvailable(string deviceId, string loginId, string accessToken, string uuid)
        {
            ulong steamId;
            if (!ulong.TryParse(loginId, out steamId))
            {
                Log.e("SteamOauth: can't parse steam id: {0}", loginId);
                return false;
            }

            // Starts as the buffer capacity; on success the decrypt call sets it to the decrypted
            // length, which the later checks rely on.
            var ticketSize = (uint) 1024;
            var ticket = new byte[1024];
            byte[] encryptedTicket;
            try
            {
                encryptedTicket = Convert.FromBase64String(accessToken);
            }
            catch (Exception)
            {
                Log.e("SteamOauth: can't decode ticket");
                return false;
            }
            uint encryptedTicketSize;
            // The uuid field carries the encrypted ticket's byte count, passed as the length
            // argument, so it may not pass the end of the decoded ticket.
            if (!uint.TryParse(uuid, out encryptedTicketSize) || encryptedTicketSize > encryptedTicket.Length)
            {
                Log.e("SteamOauth: can't parse cubTicketEncrypted from {0}", uuid);
                return false;
            }


            if (!SteamEncryptedAppTicket.BDecryptTicket(encryptedTicket, encryptedTicketSize,
                ticket, ref ticketSize, RguKey, RguKey.Length))
            {
                Log.e("SteamOauth: Ticket failed to decrypt");
                return false;
            }
            //verify the ticket is for our app and not another app, must be done, otherwise an authentication ticket from a
            //less valuable app (like spacewar) could be used to gain access to any app that uses me for auth.
            if (!SteamEncryptedAppTicket.BIsTicketForApp(ticket, ticketSize, AppIdT))
            {
                Log.e("SteamOauth: Ticket is not for this app");
                return false;
            }
            //reject tickets issued to another user
            CSteamID ticketSteamId;
            SteamEncryptedAppTicket.GetTicketSteamID(ticket, ticketSize, out ticketSteamId);
            if (steamId != ticketSteamId.m_SteamID)
            {
                Log.e("SteamOauth: Ticket is not for this user: {0}", steamId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two hex digits per byte, e.g. "1f2a" gives {0x1F, 0x2A}; an odd length makes the last
        /// Substring throw.
        /// </summary>
        private static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x%2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }
    }
}
