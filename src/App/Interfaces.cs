/*
 * Declares interface contracts for the app layer, with no behaviour of their own. They cover a
 * locale provider that loads, looks up and exports keyed text, and a manager that creates, finds,
 * moves, recolours and selects spots for dots. They also cover listeners for entities added and
 * removed, handlers for signals raised and cleared by an IEntitySystem, and scene objects updated
 * with two separate time steps.
 */
using ni.animation.mesh;
using ni.utils.str;

namespace App
{
public interface ISceneObjectProvider
{
bool IsInitialized();

void LoadLocale( Str locale );

ResourceCache GetLocaleId();

string LocalizeKey( Str key );

string Localize( string key );

void ExportLocale();

bool HasKey( Str key );
}

public interface ISpotManager
{
Collections.ActionList<ni.game.based.Spot> GetSpotsForDots();

void ClearSelectedDot();

void RemoveSpotForDot( ni.game.spots.Dot dot );

ni.game.based.Spot FindSpotForDot( ni.game.spots.Dot dot );

void updateSpotForDotColor( ni.game.spots.Dot dot );

int GetSpotFrameForDot( ni.game.spots.Dot dot );

void UpdateSpotPosition( Entity entity, ni.game.spots.Dot dot );

void CreateSpotForDot( Entity entity, ni.game.spots.Dot dot );

void AddCreateObjectSpawn( Entity entity, ni.game.based.Spot spot, ni.game.spots.Dot dot );

void SelectDot( ni.game.spots.Dot dot );

Audio.ActionCallback CreateDotDragCallback( Entity entity, ni.game.spots.Dot dot, ni.game.based.Spot spot );
}

public interface ISpotListener
{
void entityAdded( Entity entity );

void entityRemoved( Entity entity );
}

public interface ISceneEventHandler
{
void OnSignal( IEntitySystem system );

void OnSignalCleared( IEntitySystem system );
}

public interface ISceneUpdatable
{
void update( float deltaTime, float gameplayDeltaTime );

/// <summary>
/// sequenceSwitchType defaults to Normal, so callers may pass only the end-of-animation callback.
/// </summary>
bool _sys_stopFinalization( Audio.ActionCallback endOfAnimation, SequenceSwitchType sequenceSwitchType = SequenceSwitchType.Normal );

Editor.AnimationComponent Animation
{
get;
}

bool isActive();

bool isActiveDeeply();
}

public interface IActivatable
{
bool IsActive();
}
}
