/*
 * Switches between four practice areas and tracks which one is selected. SelectedPractice sets
 * exactly one of the four IsSelected flags and then navigates to a child view model. It reuses the
 * child of the matching type already in Items, or creates a new one. New children for three of the
 * areas receive the matching IsEnable flag when they are created. OnInitialize opens the
 * lesson-listen area first, and SwitchCourse only publishes a HomeMessageTran of type
 * SwitchCourse.
 */
using Caliburn.Micro;
using ValdaTor;
using RenraVex;
using System.Linq;
using System.Threading.Tasks;

namespace NorvoZa.ViewModels
{
    public class SpecificTrainingViewModel : ViewModelBase
    {
        /// <summary>
        /// Plain properties without change notification. They are read only when a child view model
        /// is created, so they must be set before OnInitialize, and later changes do not reach
        /// children already in Items.
        /// </summary>
        public bool IsEnableLessonListen { get; set; }
        public bool IsEnableSpeakingTest { get; set; }
        public bool IsEnableReciteSentence { get; set; }

        private bool isSelectedReciteLesson;

        public bool IsSelectedReciteLesson
        {
            get => isSelectedReciteLesson;
            set => Set(ref isSelectedReciteLesson, value);
        }

        private bool isSelectedReciteSentence;

        public bool IsSelectedReciteSentence
        {
            get => isSelectedReciteSentence;
            set => Set(ref isSelectedReciteSentence, value);
        }

        private bool isSelectedSpeakingTest;

        public bool IsSelectedSpeakingTest
        {
            get => isSelectedSpeakingTest;
            set => Set(ref isSelectedSpeakingTest, value);
        }

        private bool isSelectedLessonListen;

        public bool IsSelectedLessonListen
        {
            get => isSelectedLessonListen;
            set => Set(ref isSelectedLessonListen, value);
        }

        public async Task SelectedPractice(string type)
        {
            // A null type does nothing, leaving the flags and the current view unchanged.
            if (type != null)
            {
                // Any string other than the three listed falls to the default lesson-listen case,
                // including the "LessonListen" that OnInitialize passes.
                switch (type)
                {
                    case "SpeakingTest":
                        IsSelectedSpeakingTest = true;
                        IsSelectedLessonListen = false;
                        IsSelectedReciteSentence = false;
                        IsSelectedReciteLesson = false;
                        // SingleOrDefault throws InvalidOperationException if Items holds more
                        // than one view model of this type. A reused instance keeps the support
                        // flag it was created with.
                        var speakingTestInfo =
                            Items?.SingleOrDefault(p => p is SpeakingTestUnitViewModel) ??
                            new SpeakingTestUnitViewModel() { IsSupportSpeakingTest = IsEnableSpeakingTest };
                        await NavigationToView(speakingTestInfo);
                        break;
                    case "ReciteSentence":
                        IsSelectedReciteSentence = true;
                        IsSelectedLessonListen = false;
                        IsSelectedSpeakingTest = false;
                        IsSelectedReciteLesson = false;
                        var reciteSentenceInfo =
                            Items?.SingleOrDefault(p => p is ReciteSentenceUnitViewModel) ??
                            new ReciteSentenceUnitViewModel() { IsSupportReciteSentence = IsEnableReciteSentence };
                        await NavigationToView(reciteSentenceInfo);
                        break;
                    case "ReciteLesson":
                        IsSelectedReciteLesson = true;
                        IsSelectedLessonListen = false;
                        IsSelectedSpeakingTest = false;
                        IsSelectedReciteSentence = false;
                        // This area takes no enable flag, so its view model is created with its
                        // defaults.
                        var reciteLessonInfo = Items?.SingleOrDefault(p => p is ReciteLessonUnitViewModel) ??
                                               new ReciteLessonUnitViewModel();
                        await NavigationToView(reciteLessonInfo);
                        break;
                    default:
                        IsSelectedLessonListen = true;
                        IsSelectedSpeakingTest = false;
                        IsSelectedReciteSentence = false;
                        IsSelectedReciteLesson = false;
                        var lessonListenInfo = Items?.SingleOrDefault(p => p is LessonListenUnitViewModel) ??
                                               new LessonListenUnitViewModel() { IsSupportLessonListen = IsEnableLessonListen };
                        await NavigationToView(lessonListenInfo);
                        break;
                }
            }
        }

        private string courseImage;
        public string CourseImage
        {
            get => courseImage;
            set => Set(ref courseImage, value);
        }

        private string courseName;
        public string CourseName
        {
            get => courseName;
            set => Set(ref courseName, value);
        }

        public async Task SwitchCourse()
        {
            await EventAggregator.PublishOnUIThreadAsync(new HomeMessageTran()
            {
                MessageType = HomeMessageType.SwitchCourse
            });
        }

        /// <summary>
        /// Starts on the lesson-listen area, so that child is created and navigated to during
        /// initialization.
        /// </summary>
        protected override Task OnInitialize()
        {
            return SelectedPractice("LessonListen");
        }
    }
}
