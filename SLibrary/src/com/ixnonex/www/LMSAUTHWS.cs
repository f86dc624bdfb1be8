/*
 * Client for a SOAP license web service whose one operation, AuthenticateUserLicense, takes a
 * license string, an IP and a machine name and returns an object array together with an integer
 * status. Every call goes through SoapHttpClientProtocol's Invoke, BeginInvoke or EndInvoke, which
 * return the response parts as an object array: element 0 is the return value and element 1 is the
 * status.
 */
namespace SLibrary.com.ixnonex.www {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LMSAUTHWSSoap", Namespace="http://www.ixnonex.example/LMS/LMSWebService/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public class LMSAUTHWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public LMSAUTHWS() {
            // An application setting under this key overrides the built-in endpoint, which is used
            // only when the key is missing.
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["SLibrary.com.ixnonex.www.LMSAUTHWS"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://www.ixnonex.example/lms/lmswebservice/LMSAuthWS.asmx";
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.ixnonex.example/LMS/LMSWebService/AuthenticateUserLicense", RequestNamespace="http://www.ixnonex.example/LMS/LMSWebService/", ResponseNamespace="http://www.ixnonex.example/LMS/LMSWebService/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public object[] AuthenticateUserLicense(string lic, string ip, string machinename, ref int Status) {
            object[] results = this.Invoke("AuthenticateUserLicense", new object[] {
                        lic,
                        ip,
                        machinename,
                        Status});
            // Status travels both ways: its current value is sent and results[1] replaces it, so a
            // part that is not a boxed int makes the cast throw.
            Status = ((int)(results[1]));
            return ((object[])(results[0]));
        }

        /// <summary>
        /// Here Status is only sent; the service's value comes back through the out parameter of
        /// EndAuthenticateUserLicense.
        /// </summary>
        public System.IAsyncResult BeginAuthenticateUserLicense(string lic, string ip, string machinename, int Status, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AuthenticateUserLicense", new object[] {
                        lic,
                        ip,
                        machinename,
                        Status}, callback, asyncState);
        }

        public object[] EndAuthenticateUserLicense(System.IAsyncResult asyncResult, out int Status) {
            object[] results = this.EndInvoke(asyncResult);
            Status = ((int)(results[1]));
            return ((object[])(results[0]));
        }
    }
}
