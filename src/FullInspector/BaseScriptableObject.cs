/*
 * Binds BaseScriptableObject to FullSerializerSerializer, so subclasses need no type argument.
 */
namespace FullInspector
{
    public abstract class BaseScriptableObject : BaseScriptableObject<FullSerializerSerializer>
    {
    }
}
