/*
 * Saves device values to nonvolatile memory. The constructor queues the save on the dispatcher and
 * returns before it runs. Success and every failure path, including a SaveValues throw, a disabled
 * command and a reconnect, end in SaveFinished. SaveFinished signals the completion callback and
 * unsubscribes from Reconnecting. Callers tell success from failure by whether Exception is null
 * when completion is signalled.
 */
using System;
using System.ComponentModel;
using Obtanix.DataAccess;

namespace Obtanix.Automation
{
    /// <summary>
    /// Saves the device's values to nonvolatile memory on the dispatcher thread.
    /// </summary>
    internal class SaveToNonVolatileAsync : IDisposable
    {
        private readonly Action _saveCompleted;
        private readonly ISynchronizeInvoke _dispatcher;
        private readonly Device _device;

        internal SaveToNonVolatileAsync(Device device, ISynchronizeInvoke dispatcher, Action saveCompleted)
        {
            _device = device;
            _dispatcher = dispatcher;
            _saveCompleted = saveCompleted;
            // Construction starts the save, so a separate start call is never needed.
            StartSave();
        }

        public void Dispose()
        {
            // Skips unsubscribing when the session is null.
            if (_device.ParameterDocument.Session != null)
            {
                _device.ParameterDocument.Session.Reconnecting -= Reconnecting;
            }
        }

        public Exception Exception { get; set; }

        private void StartSave()
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The handler is subscribed inside the dispatched action, on the dispatcher
                    // thread, just before the save begins.
                    _device.ParameterDocument.Session.Reconnecting += Reconnecting;
                    Trace("Starting to save to nonvolatile memory.");
                    _device.ParameterDocument.SaveValues(SaveFinished, SaveFailed, PromptToEnableSaveValues,
                        (string confirmationMessage, Action enablingAction) => enablingAction(),
                        SaveCommandDisabled, _dispatcher);
                }
                catch (Exception e)
                {
                    // A synchronous throw from SaveValues is wrapped and ends the save through
                    // Abort.
                    Abort(new Exception("Failed to save to nonvolatile memory", e));
                }
            }), null);
        }

        private void SaveCommandDisabled(string failureMessage)
        {
            // An empty or null message falls back to a fixed description.
            SaveFailed(string.IsNullOrEmpty(failureMessage)
                ? "The device is not permitting the execution of the Save Values command."
                : failureMessage);
        }

        /// <summary>
        /// A save that needs enabling is treated as a failure; the enabling action is not run.
        /// </summary>
        private void PromptToEnableSaveValues(string disabledMessage, string confirmationMessage, Action enablingAction)
        {
            SaveCommandDisabled(disabledMessage);
        }

        private void SignalSaveCompleted()
        {
            if (_saveCompleted != null)
            {
                _saveCompleted();
            }
        }

        private void SaveFinished()
        {
            Trace("Finished saving to nonvolatile memory.");
            SignalSaveCompleted();
            // Dispose removes the Reconnecting handler, so a later reconnect cannot cancel or
            // re-abort a finished save.
            Dispose();
        }

        private void SaveFailed(string failureDescription)
        {
            Abort(new Exception("Failed to save to nonvolatile memory: " + failureDescription));
        }

        private void Reconnecting(ISession session)
        {
            // The pending save is cancelled before it is reported as failed.
            _device.ParameterDocument.CancelSave();
            Abort(new InvalidOperationException("Connection to device is lost."));
        }

        private void Abort(Exception exception)
        {
            Trace(exception.Message);
            // Exception is set before SaveFinished, so the completion callback already sees the
            // failure.
            Exception = exception;
            SaveFinished();
        }

        private void Trace(string msg)
        {
            System.Diagnostics.Trace.WriteLine(msg, GetType().FullName);
        }
    }
}
