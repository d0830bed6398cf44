// Stand-in for java.security.KeyStore and javax.crypto.SecretKey: a keystore that keeps its secret-key
// entries and writes/reads them in Store/Load, so what the app puts in it survives a restart.
using System.Collections.Generic;
using System.IO;

namespace Java.Security
{
    public class KeyStore : Java.Lang.Object
    {
        public static string DefaultType => "BKS";

        readonly Dictionary<string, IEntry> entries = new Dictionary<string, IEntry>();

        KeyStore() { }
        /// <summary>
        /// Accepts any type name. Java's KeyStore.getInstance throws KeyStoreException for a type
        /// that no provider offers.
        /// </summary>
        public static KeyStore GetInstance(string type) => new KeyStore();

        /// <summary>
        /// The password is ignored here, and in Store, GetEntry and PasswordProtection too. Entries
        /// are written as plain bytes with no integrity check, while a Java keystore uses the
        /// password and throws IOException when it is wrong.
        /// </summary>
        public void Load(Stream stream, char[] password)
        {
            entries.Clear();
            if (stream == null) return;
            var reader = new BinaryReader(stream);
            if (stream.Read(new byte[1], 0, 1) == 0) throw new Java.IO.EOFException("Empty keystore");
            for (int count = reader.ReadInt32(), i = 0; i < count; i++)
            {
                var alias = reader.ReadString();
                var algorithm = reader.ReadString();
                var format = reader.ReadString();
                var bytes = reader.ReadBytes(reader.ReadInt32());
                entries[alias] = new SecretKeyEntry(new StoredKey { Algorithm = algorithm, Format = format, Bytes = bytes });
            }
        }

        /// <summary>
        /// Writes only secret-key entries and drops any other kind of entry. A Java keystore stores
        /// every entry it holds.
        /// </summary>
        public void Store(Stream stream, char[] password)
        {
            var writer = new BinaryWriter(stream);
            writer.Write((byte)1);
            var secrets = new List<KeyValuePair<string, Javax.Crypto.ISecretKey>>();
            foreach (var e in entries)
                if (e.Value is SecretKeyEntry s) secrets.Add(new KeyValuePair<string, Javax.Crypto.ISecretKey>(e.Key, s.SecretKey));
            writer.Write(secrets.Count);
            foreach (var s in secrets)
            {
                var bytes = s.Value.GetEncoded();
                writer.Write(s.Key);
                writer.Write(s.Value.Algorithm ?? "");
                writer.Write(s.Value.Format ?? "");
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
            writer.Flush();
        }

        public IEntry GetEntry(string alias, IProtectionParameter protParam) => entries.TryGetValue(alias, out var e) ? e : null;
        public void SetEntry(string alias, IEntry entry, IProtectionParameter protParam) => entries[alias] = entry;
        public void DeleteEntry(string alias) => entries.Remove(alias);

        public interface IEntry { }
        public interface IProtectionParameter { }

        public class PasswordProtection : Java.Lang.Object, IProtectionParameter
        {
            public PasswordProtection(char[] password) { }
        }

        public sealed class SecretKeyEntry : Java.Lang.Object, IEntry
        {
            public SecretKeyEntry(Javax.Crypto.ISecretKey secretKey) { SecretKey = secretKey; }
            public Javax.Crypto.ISecretKey SecretKey { get; }
        }

        class StoredKey : Java.Lang.Object, Javax.Crypto.ISecretKey
        {
            public byte[] Bytes;
            public string Algorithm { get; set; }
            public string Format { get; set; }
            public byte[] GetEncoded() => Bytes;
        }
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey
    {
        string Algorithm { get; }
        string Format { get; }
        byte[] GetEncoded();
    }
}
