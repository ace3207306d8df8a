/*
 * An empty field item that adds no behavior to BaseItem.
 */
using UnityEngine;

public class Hole : BaseItem
{
    public Hole() : base()
    { }


}
