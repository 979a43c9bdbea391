/*
 * Two contracts: objects written to and read from a JsonSerializer, and whole-string serializers.
 */
namespace ni.serialization
{
public interface ISerializable
{
void serialize( JsonSerializer serializer );

void unSerialize( JsonSerializer serializer );
}

public interface ISerializer
{
string serialize();

void unSerialize( string text );
}
}
