/*
 * Defines the data shapes for a deserialized config response: a JSON config tree plus A/B test
 * definitions with their groups and key/value patches. SbsAbTestPatches records the group chosen
 * for each test, both by test name and as one character per test position in a group string.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace Alsanor.Services.ConfigService
{
    public class SbsConfigServiceResponse
    {
        public JSONNode config;
        public List<SbsAbTestConfig> ab_tests;
    }

    public class SbsAbTestConfig
    {
        public int key;
        public int position; // position on the config's "ab" string
        public string name;
        public Dictionary<string, JSONNode> requirements;
        public int modulo;
        public List<SbsAbTestGroupConfig> groups;
        public long last_updated;
    }

    public class SbsAbTestGroupConfig
    {
        public string name;
        public string remainders;
        public List<SbsAbTestPatchConfig> patches;
        public string key;
    }

    public class SbsAbTestPatchConfig
    {
        public string key;
        public JSONNode value;
    }

    public class SbsAbTestPatches
    {
        /// <summary>
        /// A fixed-length row of '-' characters, where each test position holds that test's group
        /// character.
        /// </summary>
        public char[] GroupString;
        public List<List<SbsAbTestPatchConfig>> PatchSets;
        /// <summary>
        /// Stays at 0 unless set by a caller, so AbGroups shows only the first character until it
        /// is raised.
        /// </summary>
        public int MaxRunningTestPosition;
        private Dictionary<string, char> TestNameToTestGroup;
        public string AbGroups
        {
            get
            {
                // With MaxRunningTestPosition at 2, this returns the first three characters, for
                // example "a-b".
                return new string( GroupString ).Substring( 0, MaxRunningTestPosition + 1 );
            }
        }

        public void SetGroupForABTest( SbsAbTestConfig abTestConfig, char group )
        {
            TestNameToTestGroup[abTestConfig.name] = group;
            // The position must fall inside GroupString, otherwise the array index throws; setting
            // the same test again overwrites both records.
            GroupString[abTestConfig.position] = group;
        }

        public char GetGroupForABTest( string testName )
        {
            if( TestNameToTestGroup.ContainsKey( testName ) )
                return TestNameToTestGroup[testName];
            // Tests that were never assigned report '-', the same character that unset positions
            // hold in GroupString.
            return '-';
        }

        public SbsAbTestPatches()
        {
            GroupString = "----------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------".ToCharArray();
            PatchSets = new List<List<SbsAbTestPatchConfig>>();
            TestNameToTestGroup = new Dictionary<string, char>();
        }
    }
}
