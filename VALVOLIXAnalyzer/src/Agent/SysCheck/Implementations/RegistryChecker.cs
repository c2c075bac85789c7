/*
 * Detects changes under one registry key by hashing its whole subtree and comparing the result
 * with the previous hash. Init opens the key and stores a baseline. Each CheckChangeList call
 * rehashes the subtree, adds a message if the hash differs, and keeps the new hash as the
 * baseline. Hashing walks subkeys depth first and turns value names and values into text. It takes
 * an MD5 of each block of up to BlockSize values, then an MD5 of all the block hashes joined
 * together. The builder, block buffer and counter are fields, so one instance must not hash on two
 * threads at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace VALVOLIX.Analyzer.Agent.SysCheck.Implementations
{
    public class RegistryChecker : IRegistryChecker
    {
        #region Fields

        /// <summary>
        /// Example: 25,000 values give blocks of 10,000, 10,000 and 5,000, so 48 bytes of block
        /// hashes go into the final MD5.
        /// </summary>
        private const int BlockSize = 10000;

        readonly MD5 md5 = MD5.Create();

        readonly StringBuilder stringbuilder = new StringBuilder();

        private int valueCount;
        private RegistryKey key;

        /// <summary>
        /// Null until Init succeeds, and CheckChangeList reads it.
        /// </summary>
        private Tuple<RegistryKey, byte[]> lastCheckSum;

        private byte[] stepHash = new byte[0];

        #endregion

        #region Public properties

        public int ID { get; set; }

        #endregion

        #region IRegistryChecker Members

        public List<string> CheckChangeList()
        {
            var result = new List<string>();
            Tuple<RegistryKey, byte[]> hash = GetAllHash();
            // The baseline is replaced whether or not the hash changed, so each change is reported
            // once. Hashing errors propagate from here, unlike in Init.
            bool changed = !lastCheckSum.Item2.SequenceEqual(hash.Item2);
            if (changed)
            {
                result.Add(string.Format("registry {0} changed", lastCheckSum.Item1.Name));
            }
            lastCheckSum = hash;
            return result;
        }

        public bool Init(string path)
        {
            if (!InitRegistryKeys(path)) return false;
            try
            {
                // An exception while building the baseline makes Init return false instead of
                // throwing.
                lastCheckSum = GetAllHash();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Methods

        private Tuple<RegistryKey, byte[]> GetAllHash()
        {
            stringbuilder.Clear();
            stepHash = new byte[0];
            valueCount = 0;
            return new Tuple<RegistryKey, byte[]>(key, GetHashByRegistryPath(key));
        }

        private byte[] GetHashByRegistryPath(RegistryKey key)
        {
            Read(key);
            // Flushes the last, partial block. If there are no values at all, the result is the
            // MD5 of an empty array.
            StepCalc();
            return md5.ComputeHash(stepHash);
        }

        private RegistryKey GetKey(string path)
        {
            // Upper-casing lets hive names match in any case. The first hive name found in the
            // path picks the root, and the hive name plus its backslash is removed before the
            // subkey is opened read-only; an unknown hive gives null.
            string upperPath = path.ToUpper();

            if (upperPath.Contains(@"HKEY_LOCAL_MACHINE"))
            {
                return Registry.LocalMachine.OpenSubKey(upperPath.Replace("HKEY_LOCAL_MACHINE\\", string.Empty));
            }

            if (upperPath.Contains(@"HKEY_CURRENT_USER"))
            {
                return Registry.CurrentUser.OpenSubKey(upperPath.Replace("HKEY_CURRENT_USER\\", string.Empty));
            }

            if (upperPath.Contains(@"HKEY_CLASSES_ROOT"))
            {
                return Registry.ClassesRoot.OpenSubKey(upperPath.Replace("HKEY_CLASSES_ROOT\\", string.Empty));
            }

            if (upperPath.Contains(@"HKEY_USERS"))
            {
                return Registry.Users.OpenSubKey(upperPath.Replace("HKEY_USERS\\", string.Empty));
            }

            if (upperPath.Contains(@"HKEY_CURRENT_CONFIG"))
            {
                return Registry.CurrentConfig.OpenSubKey(upperPath.Replace("HKEY_CURRENT_CONFIG\\", string.Empty));
            }

            return null;
        }

        private bool InitRegistryKeys(string registry)
        {
            key = GetKey(registry);
            return key != null;
        }

        private void Read(RegistryKey root)
        {
            // Subkeys are hashed before this key's own values, and a subkey that opens as null is
            // skipped.
            foreach (string subkeyname in root.GetSubKeyNames())
            {
                using (RegistryKey subkey = root.OpenSubKey(subkeyname))
                {
                    if (subkey != null) Read(subkey);
                }
            }

            foreach (string valueName in root.GetValueNames())
            {
                // Flushing before appending keeps each block at BlockSize values or fewer.
                if (valueCount >= BlockSize) StepCalc();
                valueCount++;
                stringbuilder.Append(string.Format("{0}{1}", valueName, root.GetValue(valueName) ?? string.Empty));
            }
        }

        private void StepCalc()
        {
            if (valueCount == 0) return;

            byte[] stepBytes = Encoding.UTF8.GetBytes(stringbuilder.ToString());
            // Adds one 16-byte MD5 for each block after the earlier ones, so the order of the
            // blocks affects the final hash.
            var newHash = new byte[stepHash.Length + 16];
            Array.Copy(stepHash, newHash, stepHash.Length);
            Array.Copy(md5.ComputeHash(stepBytes), 0, newHash, stepHash.Length, 16);
            stepHash = newHash;
            stringbuilder.Clear();
            valueCount = 0;
        }

        #endregion
    }
}
