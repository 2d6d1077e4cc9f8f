/*
 * Builds the patches a player receives from the A/B test definitions. The hashing overload hashes
 * each test key with the player's id into a bucket, then picks the first group whose remainder
 * ranges hold that bucket. The string overload reads the group already stored at each test's
 * position. Both record the chosen group character and collect that group's patch lists. Both also
 * set MaxRunningTestPosition to the highest position, or to 0 when there are no tests.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Services.Utilities;

namespace Alsanor.Services.ConfigService.ABTesting
{
    public static class SbsABTestPatchConfigFactory
    {
        public const string DEFAULT_GROUP_STRING =
            "----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------";

        public const int AB_GROUPS_MAX = 255;
        public const char AB_GROUPS_DEFAULT_GROUP = '0';
        public const char AB_GROUPS_EMPTY_GROUP = '-';

        public static SbsAbTestPatches GetPatchConfig(List<SbsAbTestConfig> abConfig, string uniqueId)
        {
            SbsAbTestPatches patchConfig = new SbsAbTestPatches();
            
            foreach (SbsAbTestConfig testConfig in abConfig)
            {
                AddAbTestToPatchConfig(testConfig, patchConfig, uniqueId);
            }

            patchConfig.MaxRunningTestPosition = abConfig.Count > 0 ? abConfig.Max(c => c.position) : 0;

            return patchConfig;
        }

        public static SbsAbTestPatches GetPatchConfig(string abTestGroups, List<SbsAbTestConfig> abConfig)
        {
            SbsAbTestPatches patchConfig = new SbsAbTestPatches();
            char[] groups = abTestGroups.ToCharArray();
            
            foreach (SbsAbTestConfig testConfig in abConfig)
            {
                // The stored string is indexed by test position, so it must be longer than every
                // position. '-' skips the test, and '0' records the default group with no patches.
                if(groups[testConfig.position] == AB_GROUPS_EMPTY_GROUP)
                    continue;

                if (groups[testConfig.position] == AB_GROUPS_DEFAULT_GROUP)
                {
                    patchConfig.GroupString[testConfig.position] = AB_GROUPS_DEFAULT_GROUP;
                    continue;
                }

                // A stored character that matches no group key records nothing for this test.
                foreach (var group in testConfig.groups)
                {
                    if (group.key[0] == groups[testConfig.position])
                    {
                        patchConfig.GroupString[testConfig.position] = group.key[0];
                        patchConfig.PatchSets.Add(group.patches);
                        break;
                    }
                }
            }

            patchConfig.MaxRunningTestPosition = abConfig.Count > 0 ? abConfig.Max(c => c.position) : 0;

            return patchConfig;
        }

        private static void AddAbTestToPatchConfig(SbsAbTestConfig abTestConfig, SbsAbTestPatches patchConfig,
            string uniqueId)
        {
            uint userGroup = getGroupBucketForABTest(abTestConfig.key, abTestConfig.modulo, uniqueId);

            foreach (SbsAbTestGroupConfig groupConfig in abTestConfig.groups)
            {
                if (IsUserGroupInRemainders(userGroup, groupConfig.remainders))
                {
                    patchConfig.SetGroupForABTest(abTestConfig, groupConfig.key[0]);
                    patchConfig.PatchSets.Add(groupConfig.patches);
                    return;
                }
            }

            // No range matched, so the player goes to the default group and gets no patches.
            patchConfig.SetGroupForABTest(abTestConfig, AB_GROUPS_DEFAULT_GROUP);
        }

        private static bool IsUserGroupInRemainders(uint userGroup, string remainders)
        {
            // Remainders are a comma list of single values or inclusive ranges. With "0-4,7",
            // bucket 7 misses 0..4 and then matches 7..7. An empty entry returns false, even if
            // later entries would match.
            string[] remaindersSet = remainders.Split(',');
            foreach (var remanderString in remaindersSet)
            {
                if (remanderString == "")
                {
                    return false;
                }

                string[] remander = remanderString.Split('-');

                if (remander.Length == 1)
                {
                    remander = new[] { remander[0], remander[0] };
                }

                if (userGroup >= uint.Parse(remander[0]) && userGroup <= uint.Parse(remander[1]))
                {
                    return true;
                }
            }

            return false;
        }


        private static uint getGroupBucketForABTest(int testKey, int divider, string uniqueId)
        {
            // The int key is joined to the id as text, so key 12 with id "abc" hashes "12abc".
            char[] digest = CryptoUtils.GetMD5Chars(testKey + uniqueId);

            return bucketForDigest(digest, divider);
        }

        /// <summary>
        /// Reduces the 32 hex digits modulo divider one digit at a time, which gives the whole
        /// digest's value modulo divider. Example with divider 10 and digits "a3…": (0*16+10)%10 =
        /// 0, then (0*16+3)%10 = 3. A divider of 0 throws.
        /// </summary>
        private static uint bucketForDigest(char[] digest, int divider)
        {
            uint result = 0;

            for (int i = 0; i < 32; i++)
            {
                result = (uint)(result * 16 + CryptoUtils.HexCharToHexInt(digest[i])) % (uint) divider;
            }

            return result;
        }
    }
}
