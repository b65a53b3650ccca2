/*
 * Raises or lowers a lava object in steps driven by a named global quest parameter, with an
 * earthquake sound and a camera shake. Each activation moves the lava by the change since the last
 * value seen. While loading the move is instant; otherwise it is handed to the game's logic
 * processor as an update action.
 */
using System;
using UnityEngine;
using SelroVan.GameData;
using SelroVan.QuestEvents;
using SelroVan.Utils;

namespace QuestObjects.Visual
{
	[AddComponentMenu("Quest Objects/Lava Quest Object")]
	public class LavaQuestObject : QuestObject
	{
		public GameObject lavaObject;

		public string globalParamName;
		public float heightDelta;
		public float moveDuration;

        public AudioSource SoundEarthquake;
		private int _startParamValue;
        private SmoothMovement _movement;
        private bool _shakeStarted;

        void Awake()
        {
            _movement = new SmoothMovement();
        }

		public override void ActivateQuestObject(bool activate)
		{
			if (!activate)
				return;

			LevelData level = SingletonOneScene<GameLogic>.Instance().GetLevel();
			QuestEventManager questEventManager = level.questEventManager;
			int gp = questEventManager.GetGlobalParameterValueByName(globalParamName);
			// A zero parameter stops here without updating the remembered value.
			if (gp == 0)
				return;
			// Steps since the last activation. For example, remembered 1, parameter 3 and
			// heightDelta 0.5 give 2 steps and a rise of 1.0.
			gp -= _startParamValue;
			_startParamValue = questEventManager.GetGlobalParameterValueByName(globalParamName);

			float delta = gp * heightDelta;
			Vector3 newLavaPos = lavaObject.transform.position;
			newLavaPos.y += delta;
			if (isLoading)
			{
				lavaObject.transform.position = newLavaPos;
			}
			else
			{
                _shakeStarted = false;
                _movement.Prepare(lavaObject.transform, newLavaPos, lavaObject.transform.rotation, moveDuration, false, true);
				LogicProcessor logicProcessor = SingletonOneScene<GameLogic>.Instance().GetLogicProcessor();
                // UpdateMovement runs as the action's update function, and its return value comes
                // from SmoothMovement.Update.
                logicProcessor.AddGameAction(new UpdateFuncGameAction(UpdateMovement), 0);
            }

            if (SoundEarthquake != null)
            {
                SoundEarthquake.Play();
            }
            
        }

	    /// <summary>
	    /// Starts the camera shake once, lasting moveDuration, on the first tick that finds a
	    /// camera movement.
	    /// </summary>
	    private bool UpdateMovement()
	    {
            if (!_shakeStarted && SingletonOneScene<GameLogic>.Instance().GetCameraMovement() != null)
            {
                SingletonOneScene<GameLogic>.Instance().GetCameraMovement().Shake(moveDuration);
                _shakeStarted = true;
            }
            return _movement.Update();
	    }
	}
}
