/*
 * Button states, with none at -1 so that Up through disabled run 0 to 3.
 */
using ni.ui;
using UnityEngine;

namespace ni.game.based.ui
{
public enum NIButtonStates
{
none = -1,
Up = 0,
hover,
down,
disabled
}

public delegate void OnProvideViewDelegate( int index, IWindowControl control );
}
