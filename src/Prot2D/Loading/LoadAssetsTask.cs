/*
 * Runs as a coroutine on startGameFlow. execute marks the task Doing and starts loadAssets, which
 * loads each kind through one AssetLoaderHelper and raises progress by a quarter per kind. It sets
 * ReadyToComplete only after the effects, the last kind. executeComplete then marks the task
 * Completed and stops the watch that execute started.
 */
using System.Collections;

namespace Prot2D.Loading
{
    /// <summary>
    /// Loads the art and sounds, one kind a frame: the sprites and their sprite infos, the audio
    /// clips, the particle systems and the effects' tables.
    /// </summary>
    public class LoadAssetsTask : Task
    {
        public LoadAssetsTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.LoadAssets, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            startGameFlow.StartCoroutine(loadAssets());
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }

        IEnumerator loadAssets()
        {
            AssetLoaderHelper assetLoader = new AssetLoaderHelper();

            assetLoader.loadTextures();
            setProgress(0.25f);
            yield return null;

            // A reload ends the coroutine here, so later kinds are not loaded and the state stays
            // Doing instead of reaching ReadyToComplete.
            if (GameApplication.reLoading)
                yield break;

            assetLoader.loadSounds();
            setProgress(0.5f);
            yield return null;

            if (GameApplication.reLoading)
                yield break;

            assetLoader.loadParticleSystems();
            setProgress(0.75f);
            yield return null;

            if (GameApplication.reLoading)
                yield break;

            assetLoader.loadEffects();
            setProgress(1);

            state = Task.State.ReadyToComplete;
        }
    }
}
