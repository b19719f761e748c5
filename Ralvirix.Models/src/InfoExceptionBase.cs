/*
 * Exceptions that carry a user-facing description alongside their message and turn both into an
 * Info. The aggregate variant merges the descriptions of several such exceptions into one text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using prirotra.DotNet;
using Ralvirix.Environment;
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.Models
{
    public class InfoExceptionBase : Exception
    {
        #region Constructors

        public InfoExceptionBase(string message, string description, Exception? inner = null)
            : base(message, inner)
        {
            _Description = description;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A new Info is built on every read, with the message as headline and a fixed width of
        /// 480.
        /// </summary>
        public virtual Info Info => new Info
        {
            Headline = Message,
            Description = _Description,
            MaxWidth = 480
        };

        #endregion
        

        internal string _Description;
    }


    public class AggregateInfoExceptionBase : InfoExceptionBase
    {
        public AggregateInfoExceptionBase(string message, string description, IEnumerable<InfoExceptionBase> innerExceptions)
            : base(message, description, innerExceptions.FirstOrDefault())
        {
            var descriptions = new StringBuilder();
            foreach (var x in innerExceptions)
            {
                descriptions.AppendLine();
                descriptions.AppendLine(x._Description);
            }

            // The caller's description is used as a format string, and its {0} receives the
            // collected text. Each inner description is preceded by an empty line. Any other
            // braces make Format throw.
            _Description = string.Format(description, descriptions.ToString());
        }
    }
}
