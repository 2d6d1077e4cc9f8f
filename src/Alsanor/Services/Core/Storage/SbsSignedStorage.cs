/*
 * Signs what it saves and checks it on load. The wrapped storage gets the Base64 HMAC-SHA256 of
 * "format version\ncontents" (keyed with the secret) on the first line and the contents after it.
 * Loading content whose signature does not match throws SbsInvalidSignatureException; a missing
 * entry loads as null.
 */
using System.Globalization;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;

namespace Alsanor.Services.Core.Storage
{
    public class SbsSignedStorage : ISbsStorage
    {
        private readonly ISbsStorage _storage;
        private readonly string _secret;

        public SbsSignedStorage(ISbsStorage storage, string secret)
        {
            _storage = storage;
            _secret = secret;
        }

        public SbsRichData Load(string name)
        {
            var signed = _storage.Load(name);
            if (signed == null)
            {
                return null;
            }

            var text = signed.Data ?? "";
            var lineEnd = text.IndexOf('\n');
            var signature = lineEnd < 0 ? text : text.Substring(0, lineEnd);
            var contents = lineEnd < 0 ? "" : text.Substring(lineEnd + 1);
            if (signature != Sign(contents, signed.FormatVersion))
            {
                throw new SbsInvalidSignatureException(name, contents, signature);
            }

            return new SbsRichData(contents, signed.FormatVersion);
        }

        public void Save(string name, string contents, int format_version)
        {
            _storage.Save(name, Sign(contents ?? "", format_version) + "\n" + contents, format_version);
        }

        public void Save(string name, SbsRichData data)
        {
            Save(name, data.Data, data.FormatVersion);
        }

        public void Delete(string name)
        {
            _storage.Delete(name);
        }

        public bool Exists(string name)
        {
            return _storage.Exists(name);
        }

        private string Sign(string contents, int formatVersion)
        {
            return SbsSigningHandler.BuildSignature(_secret, formatVersion.ToString(CultureInfo.InvariantCulture) + "\n" + contents);
        }
    }
}
