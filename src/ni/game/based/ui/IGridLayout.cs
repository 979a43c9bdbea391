/*
 * Grid control contract: it takes columns, rows, gaps and an item template path, and setup fills
 * count items through onProvideView, which receives each index and its control.
 */
using ni.ui;

namespace ni.game.based.ui
{
public interface IGridLayout : IWindowControl
{
void setParameters( uint columns, uint rows, float columnGap, float rowGap );

string getGridItemTemplate();

void setItemHeight( float itemHeight );

void setGridItemTemplate( string templatePath );

void setup( uint count, OnProvideViewDelegate onProvideView );

IWindowControl getVisibleItemView( int index );
}
}
