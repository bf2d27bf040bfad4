using System;
using System.Linq;

namespace Kernel.Helpers
{
    /// <summary>
    /// Builds readable messages for OPC DA connection failures.
    /// </summary>
    public class ExceptionsTreatments
    {
        /// <summary>
        /// Método que trata a excessão
        /// </summary>
        /// <param name="serverName">Nome do Servidor que gerou o erro</param>
        /// <param name="action">Ação em que o erro ocorreu</param>
        /// <param name="e">Excessão da ação</param>
        /// <returns>Mensagem de erro de acordo com a Excessão</returns>
        public static string GetoOpcDaError(string serverName, string action, Exception e)
        {
            string msg;

            // The HRESULT is matched as text inside the exception message, so it must appear in
            // exactly this hexadecimal form.
            if (e.Message.Contains("0x80070005"))
            {
                // For this code the message is replaced with a permission explanation, and the
                // code is kept at the end.
                msg = string.Format("Error to {0} to server '{1}'. Reason: " + "'The OPC client has no permissions to launch the server or it has no permissions to access the server. (0x80070005)",
                    action, serverName);
            }
            else
            {
                // Any other failure passes the exception message through unchanged.
                msg = string.Format("Error to {0} to server '{1}'. Reason: '{2}'", action, serverName, e.Message);
            }

            return msg;
        }
    }
}
