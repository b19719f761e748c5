/*
 * Holds the name of an operation step and its completion value; the constructor sets both, and the
 * public setters allow later changes.
 */
using System;

namespace prirotra.Update {

    [Obsolete( "use prirotra.DotNet.ProgressUpdate" )]
    public class OperationState {

        #region Properties

        /// <summary>
        /// No range is checked, so any float the caller passes, whether negative or large, is
        /// stored as given.
        /// </summary>
        public float Completion { get; set; }

        public string Name { get; set; }

        #endregion

        #region Constructors

        public OperationState( string pName, float pCompletion ) {
            Name = pName;
            Completion = pCompletion;
        }

        #endregion

    }

}
