using Template;

namespace Game
{
    /// <summary>
    /// The template's experiment variables plus the game's own.
    /// </summary>
    public class GameExperimentManager : TemplateExperimentManager
    {
        /// <summary>
        /// Whether a hit pushes a zombie back.
        /// </summary>
        public bool PushBackEnabled { get; } = true;
    }
}
