/*
 * Carries a snapshot of the licence state to the completed handler. LicenceService.RaiseCompleted
 * fills valid, trial, count and status through the four setters, from one state read each, just
 * before it raises the event.
 */
using System;

namespace midaLio
{
    internal sealed class LicenceChangedArgs : EventArgs
    {
        private bool valid;
        private bool trial;
        private int count;
        private LicenceStatus status;

        public LicenceChangedArgs()
        {
        }

        public void SetValid(bool value)
        {
            valid = value;
        }

        public void SetTrial(bool value)
        {
            trial = value;
        }

        public void SetCount(int value)
        {
            count = value;
        }

        public void SetStatus(LicenceStatus value)
        {
            status = value;
        }
    }
}
