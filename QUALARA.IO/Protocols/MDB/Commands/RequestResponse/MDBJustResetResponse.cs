using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// card reader --> PC <-- VMC 00 (FF is resermed for future expansion, thus JUST RESET has a unique # to prevent confusion with any future expanded commands
    /// JUST RESET
    /// </summary>
    public class MDBJustResetResponse : IMDBRequestResponse {
		/// <summary>
		/// Without an initializer, Tag holds the default value 0, the JUST RESET code 00 named in
		/// the header.
		/// </summary>
		private static readonly byte Tag;
        private StringBuilder _trace = null;


        private MDBJustResetResponse() {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Just Reset Response\n");
        }


        /// <summary>
        /// Only a single zero byte matches. The buffer is not passed on, since nothing follows the
        /// tag.
        /// </summary>
        public static IMDBRequestResponse Parse(byte[] response) {
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBJustResetResponse();
            }
            return null;
        }


		/// <summary>
		/// Returns program trace
		/// </summary>
		public string GetTrace() {
            return _trace.ToString();
        }


		/// <summary>
		/// Returns response tag
		/// </summary>
		public byte GetTag() {
            return Tag;
        }
    }
}
