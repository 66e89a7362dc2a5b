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
        // The client that sent the mail is done with its connection; the setup path passes none.
        (sender as SmtpClient)?.Dispose();
        if (e.Error != null)
        {
            Debug.LogWarning(e.Error);
            Toast.s.CreateToast("Sending the mail failed", 5);
        }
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
            // The password comes from the MAIL_PASSWORD setting, so the shipped code holds none.
            client.Credentials = new NetworkCredential("support@studio.example", Environment.GetEnvironmentVariable("MAIL_PASSWORD"));
            client.SendCompleted += new SendCompletedEventHandler(SendCompletedCallback);
            // Sending is asynchronous, so only errors thrown during setup reach the catch below; later
            // ones reach the callback.
            client.SendAsync(mail, "");
        }
        catch (Exception ex)
        {
            SendCompletedCallback("", new AsyncCompletedEventArgs(ex, true, ""));
        }
        // Reset in every case so a later call without a sender does not reuse this address.
        sender = "support@studio.example";
    }
}
