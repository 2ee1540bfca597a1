/*
 * Builds the studio's notification area by hand and drives it through the frame player. The area
 * is a NotificationManager with a hidden Notification template and a container, plus the
 * RecorderPanel and UIScaler it needs. Each test resets the player, shows notifications through
 * ShowNotification, and ticks frames so they appear and close. It then checks their text, colour,
 * buttons, the container's children and the canvas's sorting order. A closed notification is
 * destroyed, so the tests check closing by comparing the reference with null.
 */
using System.Collections.Generic;
using Studio.Scripts.Jalvorix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class NotificationTests
    {
        /// <summary>
        /// Creates a UI child with a RectTransform under parent, so every part of the template has
        /// a rect to lay out.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent.transform);
            return child;
        }

        // The studio's toast area: the manager stacks notifications above the bottom panel, from
        // a hidden template.
        static NotificationManager Manager()
        {
            // The RecorderPanel under an object named Bottom is the bottom panel the toasts sit
            // above.
            var bottom = new GameObject("Bottom", typeof(RectTransform));
            Child(bottom, "Recorder").AddComponent<RecorderPanel>();
            var scaler = new GameObject("Scaler");
            // The scaler stays inactive while FillAssets wires its assets, so it first runs with
            // them filled in.
            scaler.SetActive(false);
            FillAssets(scaler.AddComponent<UIScaler>());
            scaler.SetActive(true);

            var template = new GameObject("Notification", typeof(RectTransform));
            // The template is kept inactive so it never shows itself; the two children the
            // container holds later are the shown notifications.
            template.SetActive(false);
            var notification = template.AddComponent<Notification>();
            notification.group = template.AddComponent<CanvasGroup>();
            notification.notifText = Child(template, "Text").AddComponent<TextMeshProUGUI>();
            notification.underline = Child(template, "Underline").AddComponent<Image>();
            notification.loadingIndicatorContainer = Child(template, "Loading");
            notification.imgIndicatorContainer = Child(template, "Image");
            notification.img = notification.imgIndicatorContainer.AddComponent<Image>();
            notification.buttonsContainer = Child(template, "Buttons");
            // errorColor is the underline colour an ERROR notification takes, as the first test
            // checks.
            notification.errorColor = Color.red;

            var go = new GameObject("Notifications");
            // Inactive until the template and container are set, so the manager starts with both
            // wired.
            go.SetActive(false);
            // Sorting order 3 is the value the forced-on-top test expects back after its toast has
            // closed.
            go.AddComponent<Canvas>().sortingOrder = 3;
            var manager = go.AddComponent<NotificationManager>();
            manager.notificationTemplate = notification;
            manager.container = Child(go, "Container").GetComponent<RectTransform>();
            go.SetActive(true);
            return manager;
        }

        // A toast with a ttl shows its text and type, then closes itself; one without a ttl stays
        // until clicked, which runs its action and closes it.
        [Fact]
        public void ToastExpiresAfterItsTtlAndAClickRunsTheAction()
        {
            Player.Reset();
            var manager = Manager();
            var clicks = 0;
            // Reached through the static NotificationManager.I, set by the manager just created;
            // the ttl is 1 second.
            var toast = NotificationManager.I.ShowNotification(new NotificationOptions("Recording saved", 1f, type: NotificationType.ERROR));
            // This overload takes a click action and no ttl, so the notification stays until
            // clicked.
            var question = manager.ShowNotification(new NotificationOptions("Upload now?", () => clicks++));
            Player.Tick(0.02f);

            // One 0.02 s tick is enough for both notifications to be placed in the container.
            Assert.Equal(2, manager.container.childCount);
            Assert.Equal("Recording saved", toast.notifText.text);
            Assert.Equal(Color.red, toast.underline.color);
            // A plain toast hides its Yes/No buttons.
            Assert.False(toast.buttonsContainer.activeSelf);

            // 40 ticks of 0.1 s make 4 seconds, well past the 1 s ttl, leaving room for the toast
            // to close and be destroyed.
            for (int i = 0; i < 40; i++)
                Player.Tick(0.1f);
            Assert.True(toast == null);
            Assert.False(question == null);

            // A null event argument is enough here.
            question.OnPointerClick(null);
            // 1.5 s of ticks lets the clicked notification finish closing and be destroyed.
            for (int i = 0; i < 15; i++)
                Player.Tick(0.1f);
            Assert.Equal(1, clicks);
            Assert.True(question == null);
            // With both notifications closed, the container is empty.
            Assert.Equal(0, manager.container.childCount);
        }

        // A toast forced on top lifts its canvas above everything while it shows, and puts the
        // canvas's order back when it has closed.
        [Fact]
        public void ForcedToastRestoresItsCanvasOrderWhenClosed()
        {
            Player.Reset();
            var manager = Manager();
            var canvas = manager.GetComponent<Canvas>();
            // forceOnTop raises the canvas from 3 to 10000 while this toast shows.
            var toast = manager.ShowNotification(new NotificationOptions("Hub disconnected", 1f, forceOnTop: true));
            Player.Tick(0.02f);
            Assert.Equal(10000, canvas.sortingOrder);

            for (int i = 0; i < 40; i++)
                Player.Tick(0.1f);
            Assert.True(toast == null);
            Assert.Equal(3, canvas.sortingOrder);
        }

        // A question keeps its Yes/No buttons; an answer fires OnClick and that answer's event
        // only, and closes it.
        [Fact]
        public void AnsweredQuestionFiresItsAnswerAndCloses()
        {
            Player.Reset();
            var manager = Manager();
            var answers = new List<string>();
            // isQuestion with no ttl keeps the buttons showing and the notification open until it
            // is answered.
            var question = manager.ShowNotification(new NotificationOptions("Delete take?", isQuestion: true));
            question.OnClick += () => answers.Add("click");
            question.OnYes += () => answers.Add("yes");
            question.OnNo += () => answers.Add("no");
            Player.Tick(0.02f);
            Assert.True(question.buttonsContainer.activeSelf);

            // YesClicked fires OnClick before OnYes, as the order in answers shows; OnNo never
            // fires.
            question.YesClicked();
            for (int i = 0; i < 15; i++)
                Player.Tick(0.1f);
            Assert.Equal(new[] { "click", "yes" }, answers);
            Assert.True(question == null);
        }
    }
}
