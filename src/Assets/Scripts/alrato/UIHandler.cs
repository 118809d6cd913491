/*
 * Keeps a single UIHandler instance. StartGame turns a saved player profile into the first scene
 * load: it activates the profile, works out the saved scene and entry point from the stored
 * position, and hands a LoadSceneData to the load manager.
 */
namespace alrato
{
	public class UIHandler : Handler
	{
		private static UIHandler  	s_instance = null;

		public static UIHandler instance { get { 
				return s_instance; 
			} 
		}

		public override ManagerNode.NodeType type { get { 
				return ManagerNode.NodeType.UIHANDLER; 
			} 
		}

		protected override void Awake() {
			// A duplicate removes only this component, because Destroy(this) does not destroy the
			// GameObject. It returns before base.Awake, so the duplicate skips the base setup and
			// instance keeps pointing at the first handler.
			if (s_instance != null) {
				Destroy(this);
				return;
			}
			s_instance = this;
			base.Awake();
		}

		public void StartGame(ValueDictionary data){
			bool isNewGame = (bool)data["new_game"];
			
			PlayerProfile profile = data["profile"].ToObject() as PlayerProfile;
			if (profile == null)
				return;
			PlayerProfile.Activate(profile); 
			
			WorldData _world = WorldData.instance;
			
			var _spSave = profile.data.loadedPlayerPosition;
			PlayerPositionType _posType = (PlayerPositionType)_spSave["player_position_type"].ToInt();
			UnityEngine.Vector3 _playerPos = (UnityEngine.Vector3)_spSave["player_position"];
			UnityEngine.Vector3 _playerRot = (UnityEngine.Vector3)_spSave["player_rotation"];
			string _playerEntryID = (string)_spSave["player_position_entry"];
			
			string _sceneId;
			// An entry id that resolves to an entry point takes priority. Only when it does not
			// resolve is the scene read from player_position_scene.
			EntryPointInfo _entryCur = _world.GetEntryPoint(_playerEntryID);
			if (_entryCur != null){
				// If player stored in entry:
				_sceneId = _entryCur.scene;
			} else{
				// if player stored in world coords:
				_sceneId = (string)_spSave["player_position_scene"];
			}
			             
			var _scene = _world.GetScene(_sceneId);
			if (_scene == null) {
				Log.Error("Can't load a scene!");
				return;
			}
			
			var _sceneData = new LoadSceneData();
			_sceneData.scene = _scene;
			if (_entryCur != null) {
				// The load uses the stored entry's outEntry, not the stored entry itself.
				_sceneData.entry = _world.GetEntryPoint(_entryCur.outEntry);
				
			}else{
				_sceneData.entry = null;
			}
			_sceneData.firstLoad = true;
			
			// A failed LoadScene is only logged, and control still reaches StartLoadWorldScene.
			if (!_world.LoadScene(_scene))
				Log.Error("Can't load scene data '" + _scene.id + " - " + _scene.name + "'");
			
			LoadManager.instance.StartLoadWorldScene(_sceneData);
			
		}
	}
}
