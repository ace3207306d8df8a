/*
 * Lays out task panel nodes for the current task. Init hides every node, fills one node per target
 * in order, records which node shows each target type, and then spaces the filled nodes evenly
 * around a centre point. Targets beyond the number of nodes are logged and not shown. RefreshText
 * passes progress to all nodes, and GetTargetPos returns the world position that a node stored for
 * a type.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskPanelController : MonoBehaviour {

	[SerializeField]
	private TaskPanelNode[] nodes;
	private Dictionary<TaskType, int> _indexes;

	[SerializeField]
	private Vector3 centerPosition;

	private TaskData _currentTask;

	[SerializeField]
	public float Delta = 70.0F;

	public void Init(TaskData currentTask) {
        _currentTask = currentTask;
        _indexes = new Dictionary<TaskType, int>();

        foreach (TaskPanelNode node in nodes) {
            node.Deactivate();
        }

        for (int j = 0; j < currentTask.Targets.Count; ++j) {
			if(j < nodes.Length) {
				nodes [j].Init (currentTask.Targets [j]);
				_indexes [currentTask.Targets [j].Type] = j;
			}else {
				Debug.LogError("cannot display target(index): " + currentTask.Targets[j]);
			}
		}
	    RefreshNodesPosition();
	}

    public void RefreshNodesPosition()
    {
        // Lays out only as many nodes as are both filled and available.
        float length = _currentTask.Targets.Count < nodes.Length ?
                        _currentTask.Targets.Count : nodes.Length;

        Vector3 pos = new Vector3(centerPosition.x, centerPosition.y, centerPosition.z);
        // Centres the row. With 3 nodes and Delta 70, the nodes go at centre x - 70, centre x and
        // centre x + 70.
        pos.x -= Delta*((length-1)/2.0f);

        for (int i = 0; i < length; ++i)
        {
            if (nodes[i] != null)
            {
                // Each node keeps its own depth.
                pos.z = nodes[i].transform.localPosition.z;
                nodes[i].transform.localPosition = pos;
                pos.x += Delta;
            }
        }
    }

    void ChangeNodePos(Transform nodeTransform, int xPos)
    {
        nodeTransform.localPosition = new Vector3(xPos, nodeTransform.localPosition.y, nodeTransform.localPosition.z);
    }

	public void RefreshText(LevelTarget target) {
		foreach (TaskPanelNode node in nodes) {
			node.RefreshText(target);
		}
	}

    public Vector3 GetTargetPos(TaskType type)
    {
        Vector3 result = Vector3.zero;
        // Init maps each shown target's type to its node (the last node of a type wins); a type
        // with no node returns Vector3.zero.
        if (_indexes.ContainsKey(type))
        {
            return nodes[_indexes[type]].GetPos();
        }
        return result;
    }

    public void ReportActionEnabled(bool isActionEnabled)
    {
        foreach (TaskPanelNode node in nodes)
        {
            // Re-reads every node's world position, because the positions stored at Init were
            // taken before the layout moved the nodes.
            node.RefreshPos();
        }
    }
}
