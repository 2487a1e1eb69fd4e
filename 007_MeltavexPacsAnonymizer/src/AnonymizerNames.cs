/*
 * Holds fixed pools of surnames, male and female given names, groups and institutions that
 * replacement identities are drawn from. The lists are built in the constructor and cannot be
 * reassigned from outside, but their contents can still be changed.
 */
using System.Collections.Generic;

namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// The names the anonymizer draws its replacement patients and physicians from. The group and
    /// institution lists are aligned: the institution at a group's index belongs to that group.
    /// </summary>
    public class AnonymizerNames
    {
        public AnonymizerNames()
        {
            LastNameList = new List<string>
            {
                "Smith", "Johnson", "Williams", "Brown", "Jones", "Miller", "Davis", "Wilson",
                "Anderson", "Taylor", "Thomas", "Moore", "Martin", "Jackson", "Thompson", "White"
            };
            // Male and female given names are kept in separate lists of ten each, while there are
            // sixteen last names.
            MaleNameList = new List<string>
            {
                "James", "John", "Robert", "Michael", "William", "David", "Richard", "Joseph",
                "Charles", "Thomas"
            };
            FemaleNameList = new List<string>
            {
                "Mary", "Patricia", "Linda", "Barbara", "Elizabeth", "Jennifer", "Maria", "Susan",
                "Margaret", "Dorothy"
            };
            // The three groups and the three institutions pair by index, so when either list is
            // edited both must keep the same length and order.
            AnonyminizeGroupList = new List<string> { "ANON1", "ANON2", "ANON3" };
            AnonyminizeInstitutionList = new List<string>
            {
                "Anonymized Institution 1", "Anonymized Institution 2", "Anonymized Institution 3"
            };
        }

        public List<string> LastNameList { get; private set; }

        public List<string> MaleNameList { get; private set; }

        public List<string> FemaleNameList { get; private set; }

        public List<string> AnonyminizeGroupList { get; private set; }

        public List<string> AnonyminizeInstitutionList { get; private set; }
    }
}
