/*
 * Checks an application's license against a remote service and closes the application when the
 * check fails. AuthenticateUser first gathers the host's first IP address, the computer name and
 * any stored key. It then either sends that key to the service or shows the trial dialog when no
 * key is stored. Both dialogs return their result through the static RegisterForm.regKey, which is
 * copied into lic before CheckLicense sends it. A newly accepted key is written back to the
 * registry for the next start.
 */
using System;
using System.Collections;
using SLibrary.com.ixnonex.www;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net;


namespace SLibrary
{
    public class Authenticate
    {
        LMSAUTHWS ws;
        /// <summary>
        /// Static, so it is shared by all instances; each AuthenticateUser call recreates it empty
        /// and fills it with whatever the service returns for the key.
        /// </summary>
        public static ArrayList FunctionList;
        public string AppName;
        /// <summary>
        /// Filled by RetrieveComputerInformation; lic is later replaced by the key chosen in a
        /// dialog.
        /// </summary>
        public string lic,machinename,ip;
        /// <summary>
        /// Written by the service call through ref; the code treats -2 as deactivated, -1 as
        /// invalid and 1 as newly accepted.
        /// </summary>
        public int status;


        public Authenticate(string Application_name)
        {
            ws = new LMSAUTHWS();
            AppName= Application_name;

        }

        public void AuthenticateUser()
        {
            RetrieveComputerInformation();
            // Preset before any call, so on the trial path, where no call is made, status stays 9.
            status=9;
            FunctionList = new ArrayList();
            // A stored key other than "Trial" goes straight to the service; a missing value (null)
            // or "Trial" takes the trial dialog path.
            if (lic != "Trial" && lic != null)
            {
                try
                {
                    FunctionList.AddRange(ws.AuthenticateUserLicense(lic, ip, machinename, ref status));
                }
                catch (Exception)
                {
                    MessageBox.Show("There appears to be a Connection problem", "Connection Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.Exit();
                }
                if (status == -2)
                {
                    MessageBox.Show("Your Licence Have Been Deactivated Due To Violating Security Measurements.\n You Can Not Use This Application On More Than One Computer. Please Contact Our Website To Re-Activate Your Application.",
                        "Unable To Start " + AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Application.Exit();
                }
                else if (status < 1)
                {
                    // Any other result below 1, such as -1, asks for a new key and checks it once
                    // more; only CheckLicense saves an accepted key.
                    ShowAuthenticationForm();
                    CheckLicense();
                }
            }
            else
            {
                // The trial dialog can leave "Trial", a key typed into the register dialog, or
                // whatever regKey already held if it was closed without a choice.
                ShowTrialForm();
                if (lic == "Trial")
                    MessageBox.Show("You are using a Trial Version of " + AppName, AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    CheckLicense();
            }

        }

        /// <summary>
        /// Sends lic to the service and acts on status: it exits on -2 or -1, and on 1 it saves the
        /// key so the next start skips registration. Other values fall through with no message.
        /// </summary>
        private void CheckLicense()
        {
            try
            {
                FunctionList.AddRange(ws.AuthenticateUserLicense(lic, ip, machinename, ref status));
            }
            catch (Exception ex)
            {
                MessageBox.Show("There appears to be a connection problem " + ex.Message, "Connection Error",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();

            }
            if (status == -2)
            {
                MessageBox.Show("Your Licence Have Been Deactivated Due To Violating Security Measurements.\n You Can Not Use This Application On More Than One Computer. Please Contact Our Website To Re-Activate Your Application.",
                     "Unable To Start " + AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();
            }
            else if (status == -1)
            {
                MessageBox.Show("You are using an Invalid License, please check your License Key.",
                    "Unable To Start " + AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();

            }
            else if (status == 1)
            {
                RegistryKey RegKey = Registry.LocalMachine;
                // CreateSubKey opens the key or creates it if it is absent; this is the same path
                // and LIC value that RetrieveComputerInformation reads.
                RegistryKey RegSubKey = RegKey.CreateSubKey(@"SOFTWARE\" + AppName);
                RegSubKey.SetValue("LIC", RegisterForm.regKey);
                MessageBox.Show("Thank you for registering " + AppName, "Registration Successful"
                    , MessageBoxButtons.OK);

            }
        }


        private void RetrieveComputerInformation()
        {
            //machine name
            string hostName = Dns.GetHostName();
            // Get the IP  
            IPHostEntry hostByAddr = Dns.GetHostByName(hostName);
            IPAddress[] addrList = hostByAddr.AddressList;
            // Only the first address from the DNS lookup is sent to the service.
            ip=addrList[0].ToString();
            machinename=SystemInformation.ComputerName;
            RegistryKey RegKey = Registry.LocalMachine;
            // When the key is missing, OpenSubKey returns null, GetValue then throws, and the
            // catch sets lic to "Trial"; a key without a LIC value leaves lic null instead.
            RegistryKey RegSubKey = RegKey.OpenSubKey(@"SOFTWARE\" + AppName);
            try
            {
                lic = (string)RegSubKey.GetValue("LIC"); ;
            }
            catch (Exception)
            {
                lic = "Trial";
            }


        }

        /// <summary>
        /// The dialog is modal, so lic is read only after it closes, and the value comes from the
        /// static regKey, not from the form instance.
        /// </summary>
        private void ShowAuthenticationForm()
        {
            RegisterForm rf = new RegisterForm();
            rf.ShowDialog();
            lic = RegisterForm.regKey;
        }
        private void ShowTrialForm()
        {
            TrialForm t = new TrialForm();
            t.ShowDialog();
            lic = RegisterForm.regKey;
        }
    }
}
