/*
 * Runs a batch of item moves and reports when all have finished. Prepare clears the batch,
 * AddItemToMove queues entries, and StartMove hands each entry to its item's Move. Every
 * OnItemMoveFinihed call counts one completion; when the count equals the queued total, the busy
 * flag clears and the stored callback runs. While busy, Prepare, AddItemToMove and StartMove do
 * nothing.
 */
using System;
using System.Collections.Generic;

public class ItemsMoveController
{
    private List<MoveInfo> _list;
    private int _itemToMove;
    private int _movedItems;

    private Action _callback;
    private bool _isMoved;

    public void Prepare()
    {
        if (!_isMoved)
        {
            // Prepare must run before AddItemToMove, since only it creates the list; _movedItems
            // is reset here and not on completion.
            _list = new List<MoveInfo>();
            _movedItems = 0;
            _itemToMove = 0;
        }
    }
    public void AddItemToMove(MoveInfo info)
    {
        if (!_isMoved)
        {
            _list.Add(info);
            _itemToMove++;
        }
    }

    public void StartMove(Action onMoveFinished)
    {
        if (!_isMoved)
        {
            // An empty batch finishes at once: the callback runs and the busy flag is never set.
            if (_itemToMove == 0)
            {
                if (onMoveFinished != null)
                {
                    onMoveFinished();
                }

                return;
            }

            _isMoved = true;
            _callback = onMoveFinished;
            foreach (MoveInfo info in _list)
            {
                info.Item.Move(info, this);
            }
        }
    }

    public void OnItemMoveFinihed(MoveInfo moveInfo)
    {
        _movedItems++;

        // Each entry's own callback runs before the count check, so with three queued items the
        // third entry's callback comes before the batch callback.
        if (moveInfo != null && moveInfo.OnMoveFinished != null)
        {
            moveInfo.OnMoveFinished(moveInfo);
        }

        if (_itemToMove == _movedItems)
        {
            _isMoved = false;
            _itemToMove = 0;
            if (_callback != null)
            {
                _callback();
            }
        }
    }

    public bool GetMoveState()
    {
        return _isMoved;
    }

    public List<MoveInfo> GetMoveInfo()
    {
        return _list;
    }
}
