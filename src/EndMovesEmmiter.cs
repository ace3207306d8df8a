/*
 * Spawns star objects at an emission point and sends each toward a random spot near a target
 * point. Stars are spawned one every timeDelta seconds but never faster than one per 0.2 s, and
 * each is reported to the task controller. Each star reports back on arrival, and the emitter then
 * plays a sound and emits a burst of 100 coloured particles at that spot. Once the count set by
 * StartEmmision reaches zero, it waits one second and invokes the callback once.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class EndMovesEmmiter : MonoBehaviour {

    private const float FLY_TIME = 2.0f;

    public TaskController TaskController;
    private Action _callback;
    /// <summary>
    /// Set once the end callback has been scheduled, so the callback is scheduled only once.
    /// </summary>
    private bool _isEnded;
    private int _starsCounter;

    public GameObject StarPrefab;

    public Transform EmmisionPoint;
    public Transform TargetPoint;

    [SerializeField]
    private ParticleSystem _particleSystem;
    [SerializeField]
    private List<Color> _particleColors;
    private Transform _particleSystemTransform;

    private void Start() {
        // Cached here, so ReportStarFinished relies on Start having run.
        _particleSystemTransform = _particleSystem.transform;
    }

    public void StartEmmision(int starsConut, float timeDelta, Action callback) {
        _callback = callback;
        _starsCounter = starsConut;
        StartCoroutine(EmmitMoves(starsConut, timeDelta));
    }

    private IEnumerator EmmitMoves(int starsCount, float timeDelta) {

        for (int i = 0; i < starsCount; ++i) {
            GameObject starObject = (GameObject)Instantiate(StarPrefab, EmmisionPoint.position, Quaternion.identity);
            MoveParticle star = starObject.GetComponent<MoveParticle>();
            Vector3 targerPosition = TargetPoint.position;
            // The integer Range excludes its maximum, so the offset is x in [-100, 200) and y in
            // [-200, 200).
            targerPosition += new Vector3 {
                x = UnityEngine.Random.Range(-100, 200),
                y = UnityEngine.Random.Range(-200, 200)
            };
            star.Init(targerPosition, this);
            TaskController.ReportStarEmmited();
            // Enforces a minimum spacing of 0.2 s; a timeDelta of 0.05 still waits 0.2 s.
            if (timeDelta > 0.2F) {
                yield return new WaitForSeconds(timeDelta);
            } else {
                yield return new WaitForSeconds(0.2F);
            }
        }
    }

    public void ReportStarFinished(Vector3 positon) {
        TaskController.ReportStarDeleted();
        _starsCounter--;
        // With a star count of zero, no star ever reports, so the callback does not run.
        if(_starsCounter == 0 && !_isEnded) {
            StartCoroutine(WaitEffect());
            _isEnded = true;
        }
        SoundManager.PlaySound(SoundType.menu_moves_flight_stop);
        _particleSystemTransform.position = positon;
        _particleSystem.startColor = RandomizeColor();
        _particleSystem.Emit(100);
    }

    private IEnumerator WaitEffect() {
        yield return new WaitForSeconds(1.0F);
        _callback();
    }

    private Color RandomizeColor() {
        // With an empty colour list, Range(0, 0) returns 0, the check fails and a zero Color is
        // used.
        int rand = UnityEngine.Random.Range(0, _particleColors.Count);
        if(rand >= 0 && rand < _particleColors.Count) {
            return _particleColors[rand];
        }
        return new Color();
    }


}
