/*
 * Keeps one Passport per provider id and persists them as a JSON file in a given directory. Saving
 * writes the file through AtomicFile and logs rather than throws on failure. Loading falls back to
 * an empty passbook when the file is missing or cannot be parsed.
 */
using System.IO;
using System.Collections.Generic;
using Alsanor.Foundation.Json;
using Alsanor.Foundation.IO;
using Alsanor.Lambda.Control.Monad;
using Alsanor.Lambda.Data;

namespace Alsanor.Services.Identity
{
    /// <summary>
    /// The passbook is used by the IdentityService to persist Identities on a disk.
    /// </summary>
    public class PassBook
    {
        public Dictionary<string, Passport> Identities { get; set; }
        private static string FILE_NAME = "Alsanor.Identity.Passbook.json";

        public static void SavePassbook(PassBook passbook, string directory)
        {
            try
            {
                AtomicFile.WriteAllTextAtomic(Path.Combine(directory, FILE_NAME), JSON.Serialize(passbook, false, 1, ' '));
            } catch (System.Exception e) { UnityEngine.Debug.LogError("PassBook: could not save the passbook: " + e.Message); }
        }

        public static PassBook LoadPassbook(string directory)
        {
            if(AtomicFile.ExistsAndRecoverFromAtomicWrite(Path.Combine(directory, FILE_NAME)))
            {
                try
                {
                    return JSON.Deserialize<PassBook>(File.ReadAllText(Path.Combine(directory, FILE_NAME)));
                }
                catch
                {
                    return new PassBook();
                }
            }
            return new PassBook();
        }

        public PassBook() 
        {
            Identities = new Dictionary<string, Passport>();
        }

        public Unit Add(Passport passport)
        {
            // Indexing by ProviderId replaces any earlier passport for the same provider, so
            // adding a second google_play passport overwrites the first.
            Identities[passport.ProviderId] = passport;

            return Unit.Default;
        }

        public Unit Clear()
        {
            Identities.Clear();
            return Unit.Default;
        }

        /// <summary>
        /// Returns Nothing for an unknown provider id instead of throwing, as the dictionary
        /// indexer would.
        /// </summary>
        public Maybe<Passport> GetIdentityOf(string id)
        {
            if (!Identities.ContainsKey(id)) 
            {
                return Maybe.Nothing<Passport>();
            }

            return Maybe.Just(Identities[id]);  
        }

        /// <summary>
        /// Removal is by provider id alone, so any passport with the same ProviderId removes the
        /// stored one.
        /// </summary>
        public bool Remove(Passport passport)
        {
            return Identities.Remove(passport.ProviderId);
        }
    }
}
