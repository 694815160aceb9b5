using Android.Security.Keystore;
using AndroidX.Core.Hardware.Fingerprint;
using Javax.Crypto;

namespace MyPay.AndroidApp.Helper.Fingerprint.Crypto
{
    /// <summary>
    /// Builds the crypto object a fingerprint authentication is bound to: an AES cipher over a key
    /// in the Android key store that can only be used once a finger has been recognised.
    /// </summary>
    public static class CryptoObjectHelper
    {
        private const string KeyStoreName = "AndroidKeyStore";
        private const string KeyName = "MyPayFingerprintKey";
        private const string Transformation = KeyProperties.KeyAlgorithmAes + "/" + KeyProperties.BlockModeCbc + "/" + KeyProperties.EncryptionPaddingPkcs7;

        /// <summary>
        /// A new key is made for every authentication, so a key invalidated by a newly enrolled
        /// finger is never reused.
        /// </summary>
        public static FingerprintManagerCompat.CryptoObject BuildCryptoObject()
        {
            var keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, KeyStoreName);
            keyGenerator.Init(new KeyGenParameterSpec.Builder(KeyName, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                .SetBlockModes(KeyProperties.BlockModeCbc)
                .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                .SetUserAuthenticationRequired(true)
                .Build());
            var key = keyGenerator.GenerateKey();

            var cipher = Cipher.GetInstance(Transformation);
            cipher.Init(CipherMode.EncryptMode, key);
            return new FingerprintManagerCompat.CryptoObject(cipher);
        }
    }
}
