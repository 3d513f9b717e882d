using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using VelveRia.RequestLib;
using UnityEngine;

namespace TVRemConLib
{
    public abstract partial class RemCon<TSelf, TData>
    {
        /// <summary>
        /// The place on an owner that loaded data goes into. A global slot holds one value at a time.
        /// </summary>
        public class Slot
        {
            public bool IsGlobalSlot;
            public object Checker;
        }

        private string TempDir { get { return Path.Combine(Application.temporaryCachePath, TempName); } }

        private string CacheDir { get { return Path.Combine(Application.persistentDataPath, TempName + CacheName); } }

        private readonly Dictionary<Address, Reference> references = new Dictionary<Address, Reference>();

        /// <summary>
        /// A failure reaches done as null.
        /// </summary>
        public static void Get(Component owner, string url, long version, Action<TData> done)
        {
            Get(owner, null, url, version, new Callback(done, true));
        }

        /// <summary>
        /// Owners that ask for an address while it loads join that load; once they are served, the
        /// address is loaded anew from the cache when asked for again.
        /// </summary>
        public static void Get(Component owner, Slot slot, string url, long version, Callback cb)
        {
            TSelf instance = Instance;
            Address address = new Address(url, version);
            Reference reference;
            if (!instance.references.TryGetValue(address, out reference))
                instance.references.Add(address, reference = new Reference(address));

            reference.AddOwner(new Owner(owner, slot ?? new Slot()), cb);
            if (reference.CurrentStatus != Reference.Status.Working)
                instance.StartCoroutine(reference.Getting(() => instance.references.Remove(address)));
        }

        /// <summary>
        /// Serves the cached file of this URL and version, or downloads it into TempDir and moves it
        /// into CacheDir first. A failed download gives null.
        /// </summary>
        private IEnumerator Get(string url, long version, Action<TData> done, Action<Progress> progress)
        {
            string name = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "") + "." + version;
            string cachePath = Path.Combine(CacheDir, name);
            if (!File.Exists(cachePath))
            {
                string tempPath = Path.Combine(Directory.CreateDirectory(TempDir).FullName, name);
                File.Delete(tempPath);
                yield return SavingToDisk(url, tempPath, progress);
                if (!File.Exists(tempPath))
                {
                    done(null);
                    yield break;
                }
                Directory.CreateDirectory(CacheDir);
                File.Delete(cachePath);
                File.Move(tempPath, cachePath);
            }
            yield return LoadingFromDisk(cachePath, done);
        }
    }
}
