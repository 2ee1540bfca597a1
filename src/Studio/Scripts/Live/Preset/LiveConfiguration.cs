/*
 * Plain holder pairing a live application with its transport and serializer.
 */
using Studio.Scripts.Live.Application;
using Studio.Scripts.Live.Serializers;

namespace Studio.Scripts.Live.Preset
{
    public class LiveConfiguration
    {
        public ILiveApplication application;
        public ILiveTransport transport;
        public ILiveSerializer serializer;
    }
}
