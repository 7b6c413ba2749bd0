// Stand-in for the Prime31 Etcetera plugin for Android (EtceteraAndroid), written for running the game outside the app store: native dialogs and share sheets are recorded and logged, nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
    public static class EtceteraAndroid {
        public sealed class AlertRecord {
            public readonly string Title, Message, Button;
            internal AlertRecord(string title, string message, string button) { Title = title; Message = message; Button = button; }
        }
        public sealed class ShareRecord {
            public readonly string Text, Subject, ChooserTitle, ImagePath;
            internal ShareRecord(string text, string subject, string chooserTitle, string imagePath) { Text = text; Subject = subject; ChooserTitle = chooserTitle; ImagePath = imagePath; }
        }

        public static readonly List<AlertRecord> Alerts = new List<AlertRecord>();
        public static readonly List<ShareRecord> Shares = new List<ShareRecord>();

        static EtceteraAndroid() { Engine.ResetStatics += () => { Alerts.Clear(); Shares.Clear(); }; }

        public static void showAlert(string title, string message, string positiveButton) {
            Alerts.Add(new AlertRecord(title, message, positiveButton));
            Debug.Log("EtceteraAndroid alert: " + title + ": " + message + " [" + positiveButton + "]");
        }

        public static void shareWithNativeShareIntent(string text, string subject, string chooserTitle, string imagePath) {
            Shares.Add(new ShareRecord(text, subject, chooserTitle, imagePath));
            Debug.Log("EtceteraAndroid share: \"" + text + "\" via \"" + chooserTitle + "\"" + (imagePath != null ? " image " + imagePath : ""));
        }
    }
}
