/*
 * Keeps one process-wide map from physician name to numeric ID, shared through static members;
 * adding a name that is already present overwrites its ID, and RemoveAll empties the map.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Common.Filters
{
    public static class PhysicianMap
    {
        private static Dictionary<string, int> dict = new Dictionary<string, int>();

        public static void AddPhysician(string physicianName, int id)
        {
            dict[physicianName] = id;
        }

        public static bool PhysicianExists(string physician)
        {
            return dict.ContainsKey(physician);
        }

        public static int GetPhysicianIDFromName(string physician)
        {
            if (dict.ContainsKey(physician))
            {
                return dict[physician];
            }

            // -1 is the answer for any name not in the map, so callers can test for it instead of
            // calling PhysicianExists first.
            return -1;
        }

        public static void RemoveAll()
        {
            dict.Clear();
        }
    }
}
