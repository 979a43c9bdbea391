using ni.manuscript;
using ni.manuscript.expressions;
using ni.serialization;
using UnityEngine;

namespace ni.manuscript.expressions
{
/// <summary>
/// The IManuscriptExpression interface.
/// </summary>
public interface IManuscriptExpression : ISerializable
{
/// <summary>
/// Execute the specified script and deltaTime.
/// </summary>
/// <param name='script'>
/// Script.
/// </param>
/// <param name='deltaTime'>
/// Delta time.
/// </param>
bool execute( Manuscript script, float deltaTime );

/// <summary>
/// Gets the command.
/// </summary>
/// <returns>
/// The command.
/// </returns>
string getCommand();

/// <summary>
/// Gets the label.
/// </summary>
/// <returns>
/// The label.
/// </returns>
string getLabel();

/// <summary>
/// Create this instance.
/// </summary>
IManuscriptExpression create();

/// <summary>
/// Clone this instance.
/// </summary>
IManuscriptExpression clone();

/// <summary>
/// Clear this instance.
/// </summary>
void clear();
}
}
