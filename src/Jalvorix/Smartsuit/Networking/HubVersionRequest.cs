/*
 * Two suit requests. HubVersionRequest sends four zero bytes as command 0 and hands onResponse a 2
 * when the reply's first byte is 255, or 1 otherwise. OptimisticHardResetRequest sends command 64
 * once and, since its ExpectsResponse is never set, is marked done as soon as it is sent.
 */
using Jalvorix.Smartsuit.Studio;
using System;

namespace Jalvorix.Smartsuit.Networking
{
    internal class HubVersionRequest : SuitRequest<int>
    {
        public HubVersionRequest(ISmartsuit actor, Action<int> onResponse, Action onFail) : base(actor, onResponse, onFail)
        {
        }

        public HubVersionRequest()
        {
        }

        public override byte[] GetBytesToSend()
        {
            // The unsigned zero converts to four zero bytes.
            return BitConverter.GetBytes(0u);
        }

        public override byte GetCommand()
        {
            return 0;
        }

        protected override void Process(byte[] data)
        {
            onResponse((CreateValue(data)));
        }

        public override byte[] GetState(SmartsuitStudioActor actor, byte[] header)
        {
            return new byte[] { 0, 0, 0, 0 };
        }

        public override int CreateValue(byte[] data)
        {
            // Only the first reply byte is read, and any value other than 255 maps to 1.
            var b = data[0];
            if (b == 255)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        public override object GetInput()
        {
            return null;
        }
    }

    internal class OptimisticHardResetRequest : SuitSimpleRequest {
        public OptimisticHardResetRequest(ISmartsuit actor) : base(actor, null, null, 64) {
        }

        public OptimisticHardResetRequest() {
        }

        /// <summary>
        /// One attempt only, so a reset is never repeated.
        /// </summary>
        protected override int MaxTries => 1;

        /// <summary>
        /// This getter-only property is never assigned here, so it stays false. The command sender
        /// then completes the request right after sending, with an empty reply.
        /// </summary>
        public override bool ExpectsResponse { get; }

        protected override void Process(byte[] data) {
            // Both callbacks can be null through the base constructor call, so the response is
            // invoked conditionally.
            onResponse?.Invoke(CommandAck.Parse(data));
        }
    }
}
