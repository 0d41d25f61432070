/*
 * Keeps one error code and message, which subclasses set and read through the protected methods,
 * while any caller can read the message or reset both.
 */
namespace RKSV
{
    public class RKSVErrorMessenger
	{
        private int errorCode;
        private string errorMessage;
        protected void SetError(int errorCode, string errorMessage)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }
        protected int GetErrorCode()
        {
            return errorCode;
        }

        public RKSVErrorMessenger(int errCode, string errMsg)
        {
            this.errorCode = errCode;
            this.errorMessage = errMsg;
        }

        public RKSVErrorMessenger()
        {
            // Code 0 with a null message is the no-error state, the same one ClearError restores.
            this.errorCode = 0;
            this.errorMessage = null;
        }

        public string GetErrorMessage()
		{
			return errorMessage;
		}

		public void ClearError()
		{
			errorCode = 0;
			errorMessage = null;
		}
	}
}
