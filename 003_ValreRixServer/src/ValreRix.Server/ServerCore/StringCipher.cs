using System;
using System.Security.Cryptography;
using System.Text;

namespace ValreRix.ServerCore {
    /// <summary>
    /// Kennwörter in config.xml (z.B. SystemProxyPasswordEncrypted): Base64 der mit DPAPI (Maschine) geschützten UTF-8-Bytes.
    /// </summary>
    public static class StringCipher {
        public static string Decrypt(string cipherText) =>
            Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(cipherText), null, DataProtectionScope.LocalMachine));
    }
}
