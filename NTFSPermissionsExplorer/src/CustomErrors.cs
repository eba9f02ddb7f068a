using System;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole {
    /*
     * This class handles the errors for the Permissions Explorer. When an exception is found, this class 
     * will be referenced so that the custom exception will handle any exeptions thrown from elsewhere in 
     * the program
     */
    [Serializable]
    public class PermissionsException : Exception {

        //exception message
        public string msg;

        //initial constructor
        public PermissionsException(string message)
            : base() {
            msg = message;
        }//PermissionsException()


        //checked constructor
        protected PermissionsException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base() {

        }//protectd PermissionsException()
    }//PermissionsException() : base()


    /*
     * This class handles if the application is forced to close early. An error class is initialized
     * and the messages and icons are set 
     */
    public class ErrorView : MessageView {

        /*
         * Setup of the initial messages and icon setting for the exception
         */
        public ErrorView() {
            this.Title = "The application has encountered an error";
            this.BodyText = "The application has encountered an error when attempting to retrieve the permissions for the specified location";
            this.IconId = MessageViewIcon.Error;
        }
    }//class ErrorView
 }//Microsoft.ManagementConsole
