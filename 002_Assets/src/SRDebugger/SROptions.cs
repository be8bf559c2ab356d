// ReSharper disable RedundantNameQualifier
// ReSharper disable EventNeverSubscribedTo.Global

namespace SRDebugger
{
    using System;
    using Assets.Scripts.Game.Controllers;
    using Assets.Scripts.Game.Models.Data;
    using Assets.Scripts.Game.Models.Levels;
    using Assets.Scripts.Helpers.Request.Server;
    using Assets.Scripts.Notification;
    using UnityEngine;

    /// <summary>
    /// Options container whose public members carry category, display name, step and sort
    /// attributes. Every member looks up the scene objects it needs on each call and keeps no
    /// references.
    /// </summary>
    public class SROptions
    {
        /// <summary>
        /// Created once when the type initialises and returned by Current. The constructor is
        /// implicit, so further instances can still be made with new.
        /// </summary>
        private static readonly SROptions _current = new SROptions();

        /// <summary>
        /// Property changed event, raised whenever an option on this container is modified.
        /// </summary>
        public event SROptionsPropertyChanged PropertyChanged;

        public static SROptions Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Raise the options change event.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        public void OnPropertyChanged(string propertyName)
        {
            // The null check makes raising the event with no subscribers a no-op instead of an
            // exception.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, propertyName);
            }
        }

        /// <summary>
        /// The step of 0.5 applies when the value changes through increment buttons, and the value
        /// maps directly onto LevelManager.Interval.
        /// </summary>
        [System.ComponentModel.Category("Level")]
        [SROptions.DisplayName("Difficulty Multiplier")]
        [SROptions.Increment(0.5)]
        [SROptions.Sort(10)]
        public float DifficultyMultiplier
        {
            get
            {
                // The lookup runs on every read and write, so the option follows whichever
                // LevelManager is currently in the scene. With none present, reads return 0 and
                // writes are ignored.
                LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();

                // Unity's bool conversion on objects also treats a destroyed object as absent.
                if ( levelManager )
                {
                    return levelManager.Interval;
                }

                return 0f;
            }
            set
            {
                LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();

                if ( levelManager )
                {
                    levelManager.Interval = value;
                }
            }
        }

        [System.ComponentModel.Category("Tutorial")]
        [SROptions.DisplayName("Reset Tutorial")]
        [SROptions.Sort(10)]
        public void ResetTutorial()
        {
            var debugHelper = UnityEngine.Object.FindObjectOfType<DebugHelperController>();
            // Only the basic tutorial's completion flag is cleared, through its Value property.
            debugHelper.TutorialData.BasicTutorialCompleted.Value = false;
        }

        [System.ComponentModel.Category("Game")]
        [SROptions.DisplayName("Star Count")]
        [SROptions.Sort(10)]
        public int StarCount
        {
            get
            {
                // Reads and writes use different stores: reads come from UserDataManager's user
                // progress, and writes go to GameData.TotalStarCount.
                var debugHelper = UnityEngine.Object.FindObjectOfType<DebugHelperController>();
                UserDataManager userDataManager = debugHelper.UserDataManager;

                // With no UserDataManager, the star count reads as 0.
                if (userDataManager == null)
                    return 0;
                
                return userDataManager.UserData.userProgress.starCount;
            }
            set
            {
                var debugHelper = UnityEngine.Object.FindObjectOfType<DebugHelperController>();
                GameData gameData = debugHelper.GameData;
                
                // With no GameData, the write is ignored.
                if (gameData != null)
                    gameData.TotalStarCount.Value = value;
            }
        }

        [System.ComponentModel.Category("Game")]
        [SROptions.DisplayName("Badge Count")]
        [SROptions.Sort(10)]
        public int BadgeCount
        {
            get
            {
                var debugHelper = UnityEngine.Object.FindObjectOfType<DebugHelperController>();
                UserDataManager userDataManager = debugHelper.UserDataManager;

                if (userDataManager == null)
                    return 0;

                return userDataManager.UserData.userProgress.badgeCount;
            }
            set
            {
                // Badges are never stored directly. The badge count becomes the total stars that
                // GameRules requires for it, and that total goes through the StarCount setter into
                // GameData.
                StarCount = GameRules.GetTotalStarsRequiredForBadge(value);
            }
        }
        
        [System.ComponentModel.Category("User")]
        [SROptions.DisplayName("Delete Account")]
        [SROptions.Sort(90)]
        public void DeleteUser()
        {
            Debug.Log("Deleting Account...");
            var debugHelper = UnityEngine.Object.FindObjectOfType<DebugHelperController>();
            // ForceToDeleteUser gets null as its only argument, and DeleteLocalUser below does the
            // same.
            debugHelper.UserDataManager.ForceToDeleteUser(null);
        }
        
        [System.ComponentModel.Category("User")]
        [SROptions.DisplayName("Delete Local Account")]
        [SROptions.Sort(90)]
        public void DeleteLocalUser()
        {
            Debug.Log("Deleting Local Account...");
            var debugHelper = UnityEngine.Object.FindObjectOfType<DebugHelperController>();
            debugHelper.UserDataManager.DeleteLocalUser(null);
        }
        
        [System.ComponentModel.Category("Notification")]
        [SROptions.DisplayName("Register Notification")]
        [SROptions.Sort(100)]
        public void RegisterNotification()
        {
            var oneSignalManager = UnityEngine.Object.FindObjectOfType<OneSignalManager>();
            oneSignalManager.RegisterForPushNotifications();
        }
        
        [System.ComponentModel.Category("Notification")]
        [SROptions.DisplayName("Schedule Notification")]
        [SROptions.Sort(101)]
        public void ScheduleNotification()
        {
            var oneSignalManager = UnityEngine.Object.FindObjectOfType<OneSignalManager>();
            // Schedules a notification from a fixed template identifier two minutes ahead, with
            // null as the last argument.
            oneSignalManager.SchedulePushNotificationFromTemplate("YOUR_ONESIGNAL_TEMPLATE_ID", TimeSpan.FromMinutes(2), null);
        }
        
        /// <summary>
        /// Sets the minimum and maximum allowed values for a numeric property
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public sealed class NumberRangeAttribute : Attribute
        {
            /// <summary>
            /// Both bounds are stored as given, with no check on their order.
            /// </summary>
            public readonly double Max;
            public readonly double Min;

            public NumberRangeAttribute(double min, double max)
            {
                Min = min;
                Max = max;
            }
        }

        /// <summary>
        /// Sets the amount a numeric property will be increased or descreased when incremented by buttons
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public sealed class IncrementAttribute : Attribute
        {
            /// <summary>
            /// Amount added or subtracted per button press, such as 0.5 on DifficultyMultiplier.
            /// </summary>
            public readonly double Increment;

            public IncrementAttribute(double increment)
            {
                Increment = increment;
            }
        }

        /// <summary>
        /// Sets the sort priority of a member (property or method) (highest first). If no value is set, defaults are used.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
        public sealed class SortAttribute : Attribute
        {
            /// <summary>
            /// Larger values sort first, and this class uses 10, 90, 100 and 101.
            /// </summary>
            public readonly int SortPriority;

            public SortAttribute(int priority)
            {
                SortPriority = priority;
            }
        }

        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
        public sealed class DisplayNameAttribute : Attribute
        {
            /// <summary>
            /// Label shown instead of the member name, such as Star Count for StarCount.
            /// </summary>
            public readonly string Name;

            public DisplayNameAttribute(string name)
            {
                Name = name;
            }
        }
    }
}
