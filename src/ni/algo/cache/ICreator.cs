namespace ni.algo.cache
{
/*
* Interface to create instance of element
*/
public interface ICreator
{
/*
* Creates an element
* @return object created element
*/
object create();

/*
* Creates named element
* @param allocator name of needed allocator
*/
object create( string allocator );

/*
* Gets allocator name for creation of element
*/
string getAllocatorName();
}
}
