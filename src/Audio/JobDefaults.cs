/*
 * An empty public class with no fields, methods or behaviour.
 */
namespace Audio
{
  public class JobDefaults
  {
  }
}
