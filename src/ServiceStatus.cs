/*
 * Holds seven int fields in the order of the Win32 SERVICE_STATUS structure and gives the struct
 * value equality over all seven. Equals, the two operators and GetHashCode agree, so two values
 * that compare equal also hash equally.
 */
using System;
using System.Globalization;

namespace Klasses
{
    struct ServiceStatus
    {
        public int serviceType;
        public int currentState;
        public int controlsAccepted;
        public int win32ExitCode;
        public int serviceSpecificExitCode;
        public int checkPoint;
        public int waitHint;

        public override bool Equals(object value)
        {
            bool result = false;

            // Anything that is not a boxed ServiceStatus, including null, is unequal.
            if (value is ServiceStatus)
            {
                ServiceStatus status = (ServiceStatus)value;

                result = this.serviceType.Equals(status.serviceType) &&
                                this.currentState.Equals(status.currentState) &&
                                this.controlsAccepted.Equals(status.controlsAccepted) &&
                                this.win32ExitCode.Equals(status.win32ExitCode) &&
                                this.serviceSpecificExitCode.Equals(status.serviceSpecificExitCode) &&
                                this.checkPoint.Equals(status.checkPoint) &&
                                this.waitHint.Equals(status.waitHint);

            }

            return result;
        }

        public override int GetHashCode()
        {
            // Joins the fields as invariant-culture text with "_" between them and hashes that
            // string. The separator keeps serviceType 1 with currentState 23 ("1_23_…") apart from
            // serviceType 12 with currentState 3 ("12_3_…").
            string tmp = this.serviceType.ToString(CultureInfo.InvariantCulture) + "_" +
                            this.currentState.ToString(CultureInfo.InvariantCulture) + "_" +
                            this.controlsAccepted.ToString(CultureInfo.InvariantCulture) + "_" +
                            this.win32ExitCode.ToString(CultureInfo.InvariantCulture) + "_" +
                            this.serviceSpecificExitCode.ToString(CultureInfo.InvariantCulture) + "_" +
                            this.checkPoint.ToString(CultureInfo.InvariantCulture) + "_" +
                            this.waitHint.ToString(CultureInfo.InvariantCulture);

            return tmp.GetHashCode();
        }

        public static bool operator ==(ServiceStatus serviceStatus1, ServiceStatus serviceStatus2)
        {
            // Both operators go through Equals, which receives the second value boxed.
            return serviceStatus1.Equals(serviceStatus2);
        }

        public static bool operator !=(ServiceStatus serviceStatus1, ServiceStatus serviceStatus2)
        {
            return !serviceStatus1.Equals(serviceStatus2);
        }
    }
}
