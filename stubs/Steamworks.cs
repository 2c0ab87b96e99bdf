// Stand-in for Steamworks.NET, which NuGet doesn't serve here and whose native ticket library
// can't be had: only the members SteamOauth calls. An encrypted ticket is a 16-byte IV followed
// by AES-256-CBC with PKCS7 padding, under the caller's key, of the app id (uint32,
// little-endian) then the Steam ID (uint64, little-endian).
using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
    }

    public static class SteamEncryptedAppTicket
    {
        public static bool BDecryptTicket(byte[] rgubTicketEncrypted, uint cubTicketEncrypted,
            byte[] rgubTicketDecrypted, ref uint pcubTicketDecrypted, byte[] rgubKey, int cubKey)
        {
            byte[] plain;
            try
            {
                var key = new byte[cubKey];
                var iv = new byte[16];
                Array.Copy(rgubKey, key, cubKey);
                Array.Copy(rgubTicketEncrypted, iv, 16);
                using (var aes = Aes.Create())
                {
                    plain = aes.CreateDecryptor(key, iv)
                        .TransformFinalBlock(rgubTicketEncrypted, 16, (int) cubTicketEncrypted - 16);
                }
            }
            catch (Exception)
            {
                return false;
            }
            if (plain.Length > pcubTicketDecrypted)
            {
                return false;
            }
            plain.CopyTo(rgubTicketDecrypted, 0);
            pcubTicketDecrypted = (uint) plain.Length;
            return true;
        }

        public static bool BIsTicketForApp(byte[] rgubTicketDecrypted, uint cubTicketDecrypted, AppId_t nAppID)
        {
            return cubTicketDecrypted >= 12 &&
                BinaryPrimitives.ReadUInt32LittleEndian(rgubTicketDecrypted) == nAppID.m_AppId;
        }

        public static void GetTicketSteamID(byte[] rgubTicketDecrypted, uint cubTicketDecrypted, out CSteamID psteamID)
        {
            psteamID = new CSteamID
            {
                m_SteamID = BinaryPrimitives.ReadUInt64LittleEndian(new ReadOnlySpan<byte>(rgubTicketDecrypted, 4, 8))
            };
        }
    }
}
