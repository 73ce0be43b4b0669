/*
 * Tells FullInspector which serializer providers are loaded. The FullSerializer metadata is the
 * default, and the JsonNet metadata is listed as well.
 */
using System;

namespace FullInspector.Internal
{
    public class fiLoadedSerializers : fiILoadedSerializers
    {
        public Type DefaultSerializerProvider
        {
            get
            {
                return typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata);
            }
        }

        public Type[] AllLoadedSerializerProviders
        {
            get
            {
                // A new array is built on each access, so callers cannot change a shared list.
                return new Type[]
                {
                    typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata),
                    typeof(FullInspector.Serializers.JsonNet.JsonNetMetadata)
                };
            }
        }
    }
}
