/*
 * Starts and stops capture through the recorder. Each command checks the recorder's state on the
 * request thread and queues the actual start or stop on the executor. The OK reply is therefore
 * sent before capture has actually changed. A refused request returns 406 with a status code
 * saying why: no live input, already recording, or not recording.
 */
using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public class RestRecordingCommand : RestBaseClass<JSonInputV1>
    {
        private readonly IRecorder recorder;
        private readonly IActorsManager actorsManager;
        private readonly IExecutor executor;

        public RestRecordingCommand(NancyModule module, IRecorder recorder, IActorsManager actorsManager, IExecutor executor) 
           : base(module)
        {
            this.recorder = recorder;
            this.actorsManager = actorsManager;
            this.executor = executor;
        }

        protected override Response Handle(dynamic p, JSonInputV1 input)
        {
            // Checks run in order: an active recording is refused first, and only then is
            // CanRecord asked.
            if (!recorder.IsRecording())
            {
                if (recorder.CanRecord())
                {
                    executor.Execute(() =>
                    {
                        // The filename is read inside the queued action; an empty name uses the
                        // recorder's own default naming.
                        if (string.IsNullOrEmpty(input.filename))
                            recorder.StartCapture();
                        else
                            recorder.StartCapture(input.filename);
                    });
                    
                    return Respond(HttpStatusCode.OK, RestRecordingCommand.STATUS_OK, string.Format("Recording started."));
                }
                else
                {
                    // CanRecord false is reported as NO_LIVE_SMARTSUIT, the same code the suit
                    // commands use.
                    return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, string.Format("Cannot start recording. No live pair inputs."));
                }
            }
            else
            {
                return Respond(HttpStatusCode.NotAcceptable, STATUS_RECORDING_ALREADY_STARTED, "Cannot start recording. Recording already started.");
            }
        }
    }

    public class RestRecordingStopCommand : RestBaseClass<JSonInputV1>
    {
        private readonly IRecorder recorder;
        private readonly IExecutor executor;

        public RestRecordingStopCommand(NancyModule module, IRecorder recorder, IExecutor executor)
           : base(module)
        {
            this.recorder = recorder;
            this.executor = executor;
        }

        protected override Response Handle(dynamic p, JSonInputV1 input)
        {
            // The state is read now, but StopCapture only runs when the executor processes the
            // queued task.
            if (recorder.IsRecording())
            {
                executor.Execute(() =>
                {
                    recorder.StopCapture();
                });

                return Respond(HttpStatusCode.OK, STATUS_OK, string.Format("Recording stopped."));
            }
            else
            {
                return Respond(HttpStatusCode.NotAcceptable, STATUS_RECORDING_NOT_STARTED, "Cannot stop recording. Recording has not started.");
            }
        }
    }
}
