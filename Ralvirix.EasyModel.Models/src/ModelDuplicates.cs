/*
 * Holds two serialized flags selecting whether the maxilla and mandible are duplicated, with a
 * derived piece count and a settable proposed persistent address.
 */
using Ralvirix.Environment.Models;
using System.Runtime.Serialization;

namespace Ralvirix.EasyModel.Models
{
    [DataContract]
    public class ModelDuplicates : NamedBase, prirotra.DotNet.IProposesPersistentAdress
    {
        [DataMember(Name = "duplicate-maxilla")]
        public bool DuplicateMaxilla = false;
        [DataMember(Name = "duplicate-mandible")]
        public bool DuplicateMandible = false;

        /// <summary>
        /// Counts the set flags, so it ranges from 0 to 2; for example, only DuplicateMandible true
        /// gives 0 + 1 = 1.
        /// </summary>
        public int PieceCount => (DuplicateMaxilla?1:0) + (DuplicateMandible?1:0);

        public string ProposedPersistentAdress { get; set; }
    }
}
