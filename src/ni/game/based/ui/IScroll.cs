/*
 * Scroll control contract: it enables scrolling and the wheel, gets or sets the position as a
 * percentage, and registers change and change-completed callbacks.
 */
using Audio;
using UnityEngine;

namespace ni.game.based.ui
{
public interface IScroll
{
void setWheelEnabled( bool isEnabled );

bool getWheelEnabled();

void setEnabled( bool isEnabled );

void setChangeScrollDelegate( Audio.ActionCallback changeScrollDelegate );

void setChangeCompletedScrollDelegate( Audio.ActionCallback changeScrollDelegate );

float getPercentage();

void setPercentage( float percentage );

void onMouseWheel( float wheel );

void setWheelStep( float step );
}
}
