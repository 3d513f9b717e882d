/*
 * Generic base for singleton caches that fetch remote content of type TData. Each subclass
 * supplies the download, disk-load and free steps plus its file suffixes. A Reference ties one
 * Address (URL, parsed URI and version) to its loaded data, a status and a list of owners, each a
 * component and slot paired with a Callback. Getting runs the fetch through the instance's Get
 * coroutine and forwards progress to every owner. It then calls the error handlers if no data came
 * back, or else hands the data to each owner whose component still exists and calls finished. Free
 * releases the data through the singleton's Free and resets the reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using VelveRia;
using VelveRia.RequestLib;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


namespace TVRemConLib
{
    public abstract partial class RemCon<TSelf, TData> : SingletonMonoBehaviour<TSelf> where TSelf : RemCon<TSelf, TData> where TData : class
    {
        protected abstract string TempName { get; }

        protected abstract string CacheName { get; }

        /// <summary>
        /// Called by Reference.Free and when a global slot's previous data is replaced.
        /// </summary>
        protected abstract void Free(TData data);

        protected abstract IEnumerator SavingToDisk(string url, string localPath, Action<Progress> progress);

        /// <summary>
        /// Implementations pass null to result when the file cannot be loaded; Getting treats null
        /// as an error.
        /// </summary>
        protected abstract IEnumerator LoadingFromDisk(string localPath, Action<TData> result);

        /// <summary>
        /// RemoveOwner matches entries with this struct's default Equals, so both Component and
        /// Slot must compare equal.
        /// </summary>
        private struct Owner
        {
            public readonly UnityEngine.Component Component;
            public readonly Slot Slot;

            public Owner(UnityEngine.Component component, Slot slot)
            {
                Component = component;
                Slot = slot;
            }
        }

        private struct Address
        {
            public readonly string Url;
            public readonly System.Uri Uri;
            public readonly long Version;

            public Address(string url, long version)
            {
                Url = url;
                // System.Uri throws on relative or malformed strings, so an Address can only be
                // built from an absolute URL.
                Uri = new System.Uri(url);
                Version = version;
            }

            public bool IsLocalFile { get { return Uri.IsFile; } }

            public string LocalPath { get { return Uri.LocalPath; } }
        }

        public struct Callback
        {
            public readonly Action<TData> Done;
            public readonly Action Error;
            public readonly Action<Progress> Progress;

            public Callback(Action<TData> done)
            {
                Done = done;
                Error = null;
                Progress = null;
            }

            public Callback(Action<TData> done, Action error)
            {
                Done = done;
                Error = error;
                Progress = null;
            }

            public Callback(Action<TData> done, Action<Progress> progress)
            {
                Done = done;
                Error = null;
                Progress = progress;
            }

            public Callback(Action<TData> done, Action error, Action<Progress> progress)
            {
                Done = done;
                Error = error;
                Progress = progress;
            }

            public Callback(Action<TData> done, bool nullOnError)
            {
                Done = done;
                // With nullOnError, a failure reaches Done as done(null) instead of going to a
                // separate handler, so one delegate covers both outcomes.
                Error = nullOnError ? () => done(null) : (Action)null;
                Progress = null;
            }

            public Callback(Action<TData> done, bool nullOnError, Action<Progress> progress)
            {
                Done = done;
                Error = nullOnError ? () => done(null) : (Action)null;
                Progress = progress;
            }

            /// <summary>
            /// The cast builds a Callback with only Done set, so failures are reported to no one.
            /// </summary>
            public static explicit operator Callback(Action<TData> action)
            {
                return new Callback(action);
            }
        }

        private class Reference
        {
            public readonly Address Address;
            private TData data = null;
            private Status cached = Status.Queued;
            private readonly List<KeyValuePair<Owner, Callback>> owners = new List<KeyValuePair<Owner, Callback>>();

            public Reference(Address address)
            {
                Address = address;
            }

            public Status CurrentStatus { get { return cached; } }

            public string Url { get { return Address.Url; } }

            /// <summary>
            /// True before any owner is added, after Free, and after a failed fetch clears the
            /// owners.
            /// </summary>
            public bool IsDead { get { return owners.Count == 0; } }

            public void AddOwner(Owner owner, Callback callback)
            {
                owners.Add(new KeyValuePair<Owner, Callback>(owner, callback));
            }

            public bool RemoveOwner(Owner owner)
            {
                // Every pair for that owner is removed, so duplicate registrations go in one call;
                // the result tells whether any were found.
                return owners.RemoveAll(oc => oc.Key.Equals(owner)) > 0;
            }

            public void Free()
            {
                if (null != data)
                {
                    Instance.Free(data);
                }
                data = null;
                // Back to Queued with no data and no owners, the same state as a new Reference.
                cached = Status.Queued;
                owners.Clear();
            }

            public IEnumerator Getting(Action finished)
            {
                // Only owners registered at this point get Progress.Start. Later progress is sent
                // to the live list, so owners added mid-fetch still get updates.
                cached = Status.Working;
                foreach (KeyValuePair<Owner, Callback> ownerCallbackPair in owners)
                {
                    Callback callback = ownerCallbackPair.Value;
                    if (null != callback.Progress)
                        callback.Progress(Progress.Start);
                }

                TSelf instance = Instance;

                // The fetch runs as a separate coroutine on the singleton. This loop polls the
                // flag once per frame until the Get callback has stored data, which may be null.
                bool done = false;
                instance.StartCoroutine(instance.Get(Address.Url, Address.Version, (d) =>
                {
                    data = d;
                    done = true;
                }, (progress) =>
                {
                    foreach (KeyValuePair<Owner, Callback> ownerCallbackPair in owners)
                    {
                        Callback callback = ownerCallbackPair.Value;
                        if (null != callback.Progress)
                            callback.Progress(progress);
                    }
                }));

                while (!done) yield return null;

                // ReferenceEquals skips Unity's overloaded null test, so only a truly null result
                // counts as an error.
                if (ReferenceEquals(null, data))
                {
                    cached = Status.Error;
                    // Each owner gets Error if set, else Progress(Error), else nothing. Owners are
                    // then cleared, and finished is not called on failure.
                    foreach (KeyValuePair<Owner, Callback> ownerCallbackPair in owners)
                    {
                        Callback callback = ownerCallbackPair.Value;
                        if (null != callback.Error)
                            callback.Error();
                        else if (null != callback.Progress)
                            callback.Progress(Progress.Error);
                    }

                    owners.Clear();
                    yield break;
                }

                foreach (KeyValuePair<Owner, Callback> ownerCallbackPair in owners)
                {
                    Owner owner = ownerCallbackPair.Key;
                    Callback callback = ownerCallbackPair.Value;

                    UnityEngine.Component component = owner.Component;
                    // Unity's == treats a destroyed component as null, so owners destroyed during
                    // the fetch get neither Done nor Complete.
                    if (null == component)
                        continue;

                    Slot slot = owner.Slot;
                    // A global slot keeps the last delivered data in Checker. The previous value
                    // is freed before being replaced, unless it is null.
                    if (slot.IsGlobalSlot)
                    {
                        TData defaultChecker = default(TData);
                        TData oldData = slot.Checker as TData;
                        if (!ReferenceEquals(null, oldData) && !oldData.Equals(defaultChecker))
                        {
                            instance.Free(oldData);
                        }

                        slot.Checker = data;
                    }

                    if (null != callback.Done)
                        callback.Done(data);
                    if (null != callback.Progress)
                        callback.Progress(Progress.Complete);
                }
                // Ready is set only after every live owner has been called, and finished runs only
                // on success.
                cached = Status.Ready;

                if (null != finished)
                    finished();
            }

            public enum Status
            {
                Queued,
                Working,
                Error,
                Ready,
            }
        }
    }

}
