/*
 * Defines three user groups that differ only in the four boolean flags each passes to the
 * UserGroup base constructor, from all set to none.
 */
using Ralvirix.Environment.Data.Abstraction;

namespace Ralvirix.Environment.Data
{
    public class Developer : UserGroup
    {
        public Developer() : base(true, true, true, true)
        {

        }
    }

    public class RalvirixStaff : UserGroup
    { 
        /// <summary>
        /// Clears the first two flags and sets the last two.
        /// </summary>
        public RalvirixStaff() : base(false, false, true, true)
        {

        }
    }

    public class RalvirixCustomer : UserGroup
    { 
        public RalvirixCustomer() : base(false, false, false, false)
        {

        }
    }
}
