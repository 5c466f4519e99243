/*
 * A collectable board entity whose animation follows an integer index: a reset copies startIndex
 * (limited to 1 to 3 in the inspector) into index and releases its objects. SetInitialState and
 * OnIndexChanged then send index to the animator's State parameter and fire Reset.
 */
using UnityEngine;

public class Aethyr : EntityObject
{
    [System.NonSerialized]
    public int index;
    [Range(1, 3)]
    public int startIndex = 1;

    public override void SetInitialState()
    {
        Animator a = Piece.GetComponent<Animator>();
        a.SetInteger("State", index);
        a.SetTrigger("Reset");
    }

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
        index = startIndex;
        ReleaseGameObjects();
    }

    public override void AfterTime() { }

    public override void AfterMove() { }

    public void OnIndexChanged()
    {
        // Skipped when no board exists yet.
        if (BoardController.BOARD)
        {
            Animator a = Piece.GetComponent<Animator>();
            a.SetInteger("State", index);
            a.SetTrigger("Reset");
        }
    }
}
