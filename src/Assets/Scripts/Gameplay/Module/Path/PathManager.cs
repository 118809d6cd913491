/*
 * Keeps a single scene-wide instance that loads the saved A* Pathfinding graphs for the current
 * scene and changes walkability inside given bounds at runtime. Prepare loads the graphs by scene
 * name, and UpdatePathArea later edits the active graphs.
 */
using UnityEngine;
using Pathfinding;

namespace alrato
{
    //! Manager for the object path.
    [AddComponentMenu("Example Games/Path/Path Manager")]
    public sealed class PathManager : Manager
    {
        //// Static ////

        //! Instance
        private static PathManager s_instance = null;

        public override int type {
            get { return alrato.Manager.Path; }
        }

        public static PathManager instance {
            get { return s_instance; }
        }


        //// Public ////

        public PathManager() {

        }

        protected override void Awake() {
            // A second PathManager destroys its own GameObject before base.Awake runs, leaving the
            // first instance registered.
            if(s_instance != null) {
                Log.Error("A scene can contain only one PathManager!");
                Destroy(gameObject);
                return;
            }

            base.Awake();

            s_instance = this;
        }
        
        protected override void Start() {
            base.Start();
        }

        //! Load the path for the scene.
        public void LoadPath()
        { 
            string sceneName;
            // Uses the current scene id from WorldData when a SceneManager exists and a scene is
            // set; otherwise falls back to Tools.GetSceneName.
            if(SceneManager.instance != null && WorldData.instance.currentScene != null) {
                sceneName = WorldData.instance.currentScene.id;
            }
            else {
                sceneName = Tools.GetSceneName();
            }

            byte[] data = Tools.GetResourcePathData(sceneName);
            
            // The loaded bytes replace the graphs of AstarPath.active. A null result only logs an
            // error and leaves the graphs unchanged.
            if(data != null) {
                AstarPath.active.astarData.DeserializeGraphs(data);
                Log.Info("Path for the scene '"+sceneName+"' loaded.");
            }
            else {
                Log.Error("Path for the scene '"+sceneName+"' not loaded!");
            }
        }
   
        public override void Prepare()
        {           
            LoadPath();
        }

        public override void Reset()
        {
        }

        /// <summary>
        /// Returns false when no AstarPath is active. Otherwise sets walkability inside upd.bounds
        /// to upd.walkability through a GraphUpdateObject and returns true.
        /// </summary>
        public bool UpdatePathArea(UpdatePathData upd) {
            AstarPath aPath = AstarPath.active;
            if(aPath == null) {
                return false;
            }

            GraphUpdateObject guo = new GraphUpdateObject(upd.bounds);
            guo.modifyWalkability = true;
            guo.setWalkability = upd.walkability;

            aPath.UpdateGraphs(guo);

            return true;
        }
    }
}
