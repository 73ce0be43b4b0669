// Stand-in for the FullInspector package (an editor serialization/inspector add-on): the base
// classes and serializer types the game derives from or names. At run time they add nothing to
// MonoBehaviour / ScriptableObject; the serializers exist only as the types the game refers to.
using System;
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseSerializer
    {
    }

    public class FullSerializerSerializer : BaseSerializer
    {
    }

    public abstract class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
    {
        protected virtual void Awake()
        {
        }
    }

    public abstract class BaseScriptableObject<TSerializer> : ScriptableObject where TSerializer : BaseSerializer
    {
    }

    public abstract class SharedInstance<T, TSerializer> : BaseScriptableObject<TSerializer> where TSerializer : BaseSerializer
    {
        public T Instance;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ShowInInspectorAttribute : Attribute
    {
    }
}

namespace FullInspector.Internal
{
    public interface fiILoadedSerializers
    {
        Type DefaultSerializerProvider { get; }
        Type[] AllLoadedSerializerProviders { get; }
    }

    public class fiPropertyDrawerMonoBehaviorContainer<T> : MonoBehaviour
    {
        public T Item;
    }
}

namespace FullInspector.Serializers.FullSerializer
{
    public class FullSerializerMetadata
    {
    }
}

namespace FullInspector.Serializers.JsonNet
{
    public class JsonNetMetadata
    {
    }
}
