/*
 * Sends collect particles and points labels from board cells, using objects taken from the pool
 * controller. Init must run first because it builds the pools and stores the scale and cached
 * transform that the position conversion reads. If no collect particle is free, the flight is
 * skipped and the callback runs at once; if no points label is free, the label is silently
 * dropped. Finished objects come back through OnParticleMoveEnded and return to the pool, and the
 * collect sound plays at most once per 0.1 second window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskParticlesController : MonoBehaviour
{
    public TaskParticlesPoolController PoolController;

    public Transform Target;

    private float _scale;

    private Transform _transform;

    private bool _isCanPlayTaskSound = true;

    public void Init(int size, float scale, float dX, float dY)
    {
        PoolController.Prepare(size, this, scale);
        _scale = scale;
        _transform = transform;

        // dY is subtracted because board rows run toward negative y, matching the negated J in the
        // position conversion.
        _transform.localPosition += new Vector3(dX, -dY, 0f);
    }

    public void SetFieldScale()
    {
    }

    public void EmmitParticle(ItemCoords coords, LevelTarget levelTarget, Action<LevelTarget> callback)
    {
        TaskParticle freeItem = PoolController.GetFreeItem();
        if (freeItem != null)
        {
            freeItem.StartFly(GetPostitionByItemCoords(coords), Target.position, levelTarget, callback);
        }
        else if (callback != null)
        {
            // Calling back immediately means the caller's target bookkeeping still happens even
            // when no particle is left to animate.
            callback(levelTarget);
        }
    }

    public void EmmitPoints(ItemCoords coords, int points, TaskPointsType type)
    {
        EmmitPoints(coords, points, type, Vector3.zero);
    }

    public void EmmitPoints(ItemCoords coords, int points, TaskPointsType type, Vector3 offsetPosition)
    {
        TaskParticlePoints freePointItem = PoolController.GetFreePointItem();
        if (freePointItem != null)
        {
            Vector3 postitionByItemCoords = GetPostitionByItemCoords(coords);
            postitionByItemCoords += offsetPosition;
            freePointItem.StartAnimation(points, postitionByItemCoords, type);
        }
    }

    public void OnParticleMoveEnded(TaskParticle particle)
    {
        // The flag is cleared before the sound plays, so particles landing within the next 0.1
        // seconds stay silent until WaitTaskSound sets it again.
        if (_isCanPlayTaskSound)
        {
            _isCanPlayTaskSound = false;
            StartCoroutine(WaitTaskSound());
            SoundManager.PlaySound(SoundType.game_item_collect);
        }
        PoolController.ReleaseItem(particle);
    }

    public void OnParticleMoveEnded(TaskParticlePoints particle)
    {
        PoolController.ReleaseItem(particle);
    }

    private IEnumerator WaitTaskSound()
    {
        yield return new WaitForSeconds(0.1f);
        _isCanPlayTaskSound = true;
    }

    private Vector3 GetPostitionByItemCoords(ItemCoords coords)
    {
        // Cells are spaced CELL_SIZE * _scale apart, and the offset term undoes the shifted local
        // position for the scaled board; at scale 1 it vanishes. For example, with scale 0.5, I =
        // 2 and local x 10, x = CELL_SIZE - 5.
        float x = (float)coords.I * (Constants.CELL_SIZE * _scale) - _transform.localPosition.x * (1f - _scale);
        float y = (0f - (float)coords.J) * (Constants.CELL_SIZE * _scale) - _transform.localPosition.y * (1f - _scale);
        return new Vector3(x, y, 0f);
    }
}
