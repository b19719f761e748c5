namespace prirotra.Update.Interfaces {
    /// <summary>
    /// Minimal version contract: a settable name, which Updater assigns and strategies compare.
    /// </summary>
    public interface IVersion {

        string Name { get; set; }

    }

}
