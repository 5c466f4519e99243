/*
 * A board entity that reports itself as blocking through IBlocking, never kills Otis at any
 * position, does nothing after time or moves, and on reset only releases its game objects.
 */
using UnityEngine;

public class Block : EntityObject, IBlocking
{
    public override XY Location
    {
        get
        {
            return new XY(x, y);
        }
    }

    public override bool killsOtisAt(XY pos)
    {
        return false;
    }

    public override void ResetEntity()
    {
        ReleaseGameObjects();
    }

    public override void AfterTime() {}

    public override void AfterMove() {}

    public bool blocking()
    {
        return true;
    }
}
