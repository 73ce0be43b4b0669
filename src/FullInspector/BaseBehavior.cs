/*
 * Binds BaseBehavior to FullSerializerSerializer, so subclasses need no type argument.
 */
namespace FullInspector
{
    public abstract class BaseBehavior : BaseBehavior<FullSerializerSerializer>
    {
    }
}
