using UnityEngine;
using UnityEngine.SceneManagement;

namespace DallaVo.SceneManager
{
    /// <summary>
    /// A loaded scene.
    /// </summary>
    public interface IScene
    {
        /// <summary>
        /// The engine scene.
        /// </summary>
        Scene Scene { get; }

        /// <summary>
        /// The first component of type T on the scene's objects (inactive ones included), or null.
        /// </summary>
        T FindComponent<T>() where T : Component;
    }
}
