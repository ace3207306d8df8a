using UnityEngine;
using System.Collections.Generic;

public class TaskParticlesPoolController : MonoBehaviour
{
    public Transform PoolParent;

    public GameObject ParticlePrefab;

    public GameObject ParticlePointsPrefab;

    public List<TaskParticle> _pool;

    public List<TaskParticlePoints> _poolPoints;

    /// <summary>
    /// Replaces both lists, so calling it again leaves the earlier instances outside the pool. Each
    /// step adds one flying particle and one score popup, so both pools start at size.
    /// </summary>
    public void Prepare(int size, TaskParticlesController controller, float scale)
    {
        _pool = new List<TaskParticle>();
        _poolPoints = new List<TaskParticlePoints>();

        for (int i = 0; i < size; i++)
        {
            //create particle
            GameObject go = Instantiate(ParticlePrefab) as GameObject;
            TaskParticle script = go.GetComponent<TaskParticle>();
            script.Init(controller, PoolParent, scale);
            _pool.Add(script);

            //create points
            GameObject goPoints = Instantiate(ParticlePointsPrefab) as GameObject;
            TaskParticlePoints particlePointsScript = goPoints.GetComponent<TaskParticlePoints>();
            particlePointsScript.Init(controller, PoolParent, scale);
            _poolPoints.Add(particlePointsScript);
        }
    }

    /// <summary>
    /// Takes from the end of the list, so a particle released last is reused first and no elements
    /// shift.
    /// </summary>
    public TaskParticle GetFreeItem()
    {
        int num = _pool.Count - 1;
        if (num >= 0)
        {
            TaskParticle taskParticle = _pool[num];
            taskParticle.Activate();
            // Remove searches by reference; taking the last slot keeps that search short.
            _pool.Remove(taskParticle);
            return taskParticle;
        }
        return null;
    }

    public TaskParticlePoints GetFreePointItem()
    {
        int num = _poolPoints.Count - 1;
        if (num >= 0)
        {
            // Unlike a particle, a popup is not activated here; StartAnimation is left to show it.
            TaskParticlePoints taskParticlePoints = _poolPoints[num];
            _poolPoints.Remove(taskParticlePoints);
            return taskParticlePoints;
        }
        return null;
    }

    public void ReleaseItem(TaskParticle itemToRealease)
    {
        // Releasing an item that is already in the pool adds it twice, and it could then be handed
        // out twice.
        itemToRealease.Deactivate();
        _pool.Add(itemToRealease);
    }

    public void ReleaseItem(TaskParticlePoints itemToRelease)
    {
        itemToRelease.Deactivate();
        _poolPoints.Add(itemToRelease);
    }
}
