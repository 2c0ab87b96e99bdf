/*
 * Tests SteamOauth.IsAvailable with locally built tickets, checking one accepted login and
 * refusals that each change a single input.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Security.Cryptography;
using Obravel.Authorization.Steam;
using Xunit;

namespace Obravel.Authorization.Tests
{
    public class SteamOauthTests
    {
        /// <summary>
        /// Thirty-two bytes, so Aes uses a 256-bit key.
        /// </summary>
        private static readonly byte[] Key = new byte[32];

        // A ticket in the stand-in's format, with a zero IV so that runs repeat.
        private static byte[] Ticket(byte[] key, uint appId, ulong steamId)
        {
            // Four bytes of app id, then eight of Steam ID.
            var plain = new byte[12];
            BinaryPrimitives.WriteUInt32LittleEndian(plain, appId);
            BinaryPrimitives.WriteUInt64LittleEndian(plain.AsSpan(4), steamId);
            using (var aes = Aes.Create())
            {
                var encrypted = aes.CreateEncryptor(key, new byte[16]).TransformFinalBlock(plain, 0, 12);
                // The IV is prepended as sixteen zero bytes, matching the encryptor's IV.
                return new byte[16].Concat(encrypted).ToArray();
            }
        }

        private static bool Login(string loginId, byte[] ticket, string size)
        {
            return new SteamOauth<object>().IsAvailable("device", loginId, Convert.ToBase64String(ticket), size);
        }

        [Fact]
        public void AcceptsTicketForThisAppAndClaimedUser()
        {
            // Size 32: PKCS7 pads the 12 plain bytes to one 16-byte block, plus the 16-byte IV.
            Assert.True(Login("76561197960287930", Ticket(Key, 0, 76561197960287930), "32"));
        }

        [Fact]
        public void RefusesEachFailedCheck()
        {
            var good = Ticket(Key, 0, 42);
            // Cases in order: non-numeric login id, non-numeric size, wrong key, another app id,
            // mismatched Steam ID.
            Assert.False(Login("steam", good, "32"));
            Assert.False(Login("42", good, "size"));
            Assert.False(Login("42", Ticket(Enumerable.Repeat((byte) 1, 32).ToArray(), 0, 42), "32"));
            Assert.False(Login("42", Ticket(Key, 480, 42), "32"));
            Assert.False(Login("43", good, "32"));
        }
    }
}
