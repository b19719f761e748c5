/*
 * Model base with a change-notifying Name that starts empty and is also what ToString returns, so
 * item lists without a template display it directly.
 */
using System.Windows;
using prirotra.DotNet;
using AbbreviationsClass = prirotra.DotNet.Abbreviations;

namespace Ralvirix.Environment.Models
{
    public class NamedBase : ModelBase, INamed
    {
        private string _Name = "";
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
