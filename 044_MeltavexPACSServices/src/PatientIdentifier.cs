/*
 * Pairs a patient ID with its patient group; marked [Serializable] only, with no data-contract
 * attributes.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable] 
    public class PatientIdentifier
    {
        public string PatientID                     { get; set; }
        public string PatientGroup                  { get; set; }
    }
}
