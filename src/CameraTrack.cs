using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for scripted camera sequences. A subclass queues steps in PlayLogic; LateUpdate then holds
/// the camera on each step's box until its playTime runs out.
/// </summary>
public abstract class CameraTrack : MonoBehaviour
{
	public enum CameraBoxes
	{
		BOX_0 = 0,
		BOX_1 = 1
	}

    public enum Units
    {
        NONE = 0,
        UNIT = 1,
        TARGET = 2,
        TARGET1 = 3,
        TARGET2 = 4
    }

    private CameraTrackManager _trackManager;
    private Camera _camera;

    private List<TrackLogic> _trackLogic;

    private int _currentLogicIndex;
    private float _timer;
    private bool _isEnd = true;

	private GameObject _currentBox;

    /// <summary>
    /// The units array is not kept here; target indices are resolved by the manager's own list.
    /// </summary>
    public void Prepare(CameraTrackManager trackManager, Camera camera, Unit[] units)
    {
        _trackManager = trackManager;
	    _camera = camera;
    }

    public void Play()
    {
        // Включаем себя!
        enabled = true;

        // Сбрасываем счетчик
        _trackLogic.Clear();
        // Reset before PlayLogic so a replay never appends to the previous run's steps.
        _currentLogicIndex = 0;
        _timer = 0;
        _isEnd = false;

        // Заполняем треки
        PlayLogic();

        // An empty sequence ends at once and the component switches itself off again.
        if (_trackLogic.Count <= 0)
        {
            // Песня закончена!
            enabled = false;
            _isEnd = true;
        }
        else
        {
            PrepareCurrentLogic();
        }
    }

    public bool IsEnd()
    {
        return (_isEnd);
    }

    /// <summary>
    /// Steps play in the order they are added; playTime is in seconds of scaled time.
    /// </summary>
    protected void SetCamera(CameraBoxes box, Units target, float playTime)
	{
        var t = new TrackLogic();
        t.box = box;
        t.target = target;
        t.playTime = playTime;

        _trackLogic.Add(t);
	}
    
    private void PrepareCurrentLogic()
    {
        // Running past the last step marks the track ended; LateUpdate disables the component on
        // its next call.
        if (_currentLogicIndex >= _trackLogic.Count)
        {
            // Выполнены все логики!
            _isEnd = true;
            return;
        }

        // Устанавливаем цель
        // Первызвать BoxesRoot - корневуюю точку, по eё трансформу устанавливаются все боксы
        // В CameraBoxes - они хранятся вот здесь, прикреплённые к BoxesRoot
        // Каждый бокс - точка прикрепления камеры
        var currentLogic = _trackLogic[_currentLogicIndex];
        if (currentLogic.target != Units.NONE)
        {
            // Units values are one above the manager's unit index: UNIT maps to 0, TARGET to 1,
            // TARGET2 to 3.
            _trackManager.SetBoxesRootTarget((int)(currentLogic.target) - 1);
        }

        // Запускаем анимацию бокса
        // Анимацию нужно воткнуть в сам бокс - следить, чтобы в трек не попал бокс без анимации!
        _trackManager.StartBoxAnimation((int)currentLogic.box);
        _currentBox = _trackManager.GetBox((int)currentLogic.box);
        // A missing box ends the whole track rather than skipping the step.
        if (_currentBox == null)
        {
            _isEnd = true;
            return;
        }

        _timer = 0;
    }

    private void SetCameraTransform(GameObject obj)
    {
        if (_camera == null || obj == null)
        {
            return;
        }

        _camera.transform.position = obj.transform.position;
        _camera.transform.rotation = obj.transform.rotation;
    }

    #region Unity_methods
    void Awake()
	{
        _trackLogic = new List<TrackLogic>();
        // Starts disabled so LateUpdate never reads an empty step list before Play.
        enabled = false;
	}

	/// <summary>
	/// LateUpdate so the camera is placed after this frame's animation has moved the box.
	/// </summary>
	void LateUpdate()
	{
        if (_isEnd)
        {
            enabled = false;
            return;
        }

        _timer += Time.deltaTime;
        // A playTime of zero or less advances on the first frame without moving the camera.
        if (_timer < _trackLogic[_currentLogicIndex].playTime)
        {
            // Пока трек хрючит - подтягиваем камеру к точке
            SetCameraTransform(_currentBox);
        }
        else
        {
            // Переходим к следующему логикому блоку
            ++_currentLogicIndex;
            PrepareCurrentLogic();
        }
    }
    #endregion

    /// <summary>
    /// Override this method to create play logic
    /// </summary>
    public abstract void PlayLogic();
 
    /// <summary>
    /// Trak logic struct
    /// </summary>
    struct TrackLogic
    {
        public CameraBoxes box;
        public Units target;
        public float playTime;
    }
}
