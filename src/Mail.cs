using UnityEngine;
using System.Xml.Serialization;
using System.Net.Mail;
using System;
using System.Net.Security;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net;
using System.ComponentModel;

/// <summary>
/// Sends support mail with the device, language, version and account e-mail appended.
/// </summary>
public class Mail : MonoBehaviour
{
    public static string sender = "support@studio.example";

    private static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
    }

    public static void mail(string subject, string body, string from)
    {
        // The custom sender applies to one message only; it is reset after sending.
        sender = from;
        mail(subject, body);
    }

    public static void mail(string subject, string body)
    {
        try
        {
            string googleMail = Database.s.GetGoogleMail();
            // An empty account e-mail is shown as Unknown in the mail body.
            if (googleMail == string.Empty)
            {
                googleMail = "Unknown";
            }
            MailMessage mail = new MailMessage(sender, "support@studio.example");
            mail.Subject = "Idle Universe " + subject;
            mail.Body = body + "\n\nApplication data:\nPlatform: " + Application.platform + "\nModel: " + SystemInfo.deviceModel + "\nSystem language: " + Application.systemLanguage + "\nVersion: v" + Application.version + "\nEmail: " + googleMail;
            SmtpClient client = new SmtpClient("smtp.studio.example", 587);
            client.EnableSsl = true;
            client.Credentials = new NetworkCredential("support@studio.example", "SMTP_PASSWORD");
            client.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);
            // Sending is asynchronous, so only errors thrown during setup reach the catch below.
            client.SendAsync(mail, "");
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
            SendCompletedCallback("", new AsyncCompletedEventArgs(ex, true, ""));
            Toast.s.CreateToast("Sending the mail failed", 5);
        }
        // Reset in every case so a later call without a sender does not reuse this address.
        sender = "support@studio.example";
    }
}
