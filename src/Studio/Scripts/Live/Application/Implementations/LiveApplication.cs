/*
 * Base for live applications that holds a serializer of type S and the shared input data.
 * Serialize hands that input to the serializer, and each subclass's SendData decides how the
 * resulting byte arrays reach its transport.
 */
using System.Collections.Generic;
using Studio.Scripts.Live.Configuration;
using Studio.Scripts.Live.Serializers;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Live.Application.Implementations {

	public abstract class LiveApplication<S> : ILiveApplication where S : ILiveSerializer {
		public S Serializer { get; set; }
		protected StudioInputData Input { get; }
		
		/// <summary>
		/// Defaults to true; subclasses with a real connection state override it.
		/// </summary>
		public virtual bool IsConnected => true;

		protected DataSourceLiveSerializer _serializers;
		protected DataSourceLiveTransport _transports;

		/// <summary>
		/// Creates empty serializer and transport lists for subclass constructors to fill; the
		/// input may be null.
		/// </summary>
		public LiveApplication(StudioInputData input) {
			_serializers = ScriptableObject.CreateInstance<DataSourceLiveSerializer>();
			_transports = ScriptableObject.CreateInstance<DataSourceLiveTransport>();
			Input = input;
		}

		public List<byte[]> Serialize() {
			return Serializer.Serialize(Input);
		}
		
		public DataSourceLiveSerializer GetSupportedSerializers() { return _serializers; }
	
		public DataSourceLiveTransport GetSupportedTransports() { return _transports; }
		
		public abstract string AsValue();

		public abstract void SendData();

		public abstract void Connect(string ipAddress, int port);

		public abstract void Disconnect();

		public virtual void Dispose() { }
	}
}
