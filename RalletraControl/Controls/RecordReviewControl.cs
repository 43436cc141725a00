/*
 * Wraps a record toggle and a playback toggle around the shared MediaOperate.OperateInstance
 * recorder. Checking the record toggle starts a recording under RecordPath unless the recorder is
 * already busy. Unchecking it stops capture, waits until the recorder reports the write done, then
 * raises RecordFinished. The playback toggle only raises PlayRecordVoice. The owner plays or stops
 * the audio and sets IsPlayRecordFinished to true to release the toggle.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QuaroDor;
using RenraVex;

namespace RalletraControl.Controls
{
    /// <summary>
    /// 录音测评控件: 录音开关把录音写到 RecordPath + ".wav"(开始时 Recording, 文件写好后 RecordFinished);
    /// 回放开关请求播放(BoolValue true)或停止(false)自己的录音(PlayRecordVoice). 事件的 sender 是本控件
    /// </summary>
    public class RecordReviewControl : ContentControl
    {
        public static readonly DependencyProperty RecordPathProperty =
            DependencyProperty.Register(nameof(RecordPath), typeof(string), typeof(RecordReviewControl), new PropertyMetadata(null));

        /// <summary>
        /// Only a change to true unchecks the playback toggle. The callback fires only when the
        /// value changes, so the owner must set it back to false before the next playback ends, or
        /// the toggle stays checked.
        /// </summary>
        public static readonly DependencyProperty IsPlayRecordFinishedProperty =
            DependencyProperty.Register(nameof(IsPlayRecordFinished), typeof(bool), typeof(RecordReviewControl), new PropertyMetadata(false, OnIsPlayRecordFinishedChanged));

        private readonly ToggleButton recordButton = new ToggleButton { Content = "录音" };
        private readonly ToggleButton playButton = new ToggleButton { Content = "回放" };

        public RecordReviewControl()
        {
            recordButton.Click += RecordClick;
            playButton.Click += PlayClick;
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { recordButton, playButton } };
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        public event EventHandler Recording;

        /// <summary>
        /// 录音文件已写好
        /// </summary>
        public event EventHandler RecordFinished;

        /// <summary>
        /// 播放(BoolValue true)或停止(false)录音
        /// </summary>
        public event EventHandler<SolnoroBaseEventArgs> PlayRecordVoice;

        /// <summary>
        /// 录音路径(不含扩展名)
        /// </summary>
        public string RecordPath
        {
            get { return (string)GetValue(RecordPathProperty); }
            set { SetValue(RecordPathProperty, value); }
        }

        /// <summary>
        /// 录音回放结束(变为 true 时回放开关复位)
        /// </summary>
        public bool IsPlayRecordFinished
        {
            get { return (bool)GetValue(IsPlayRecordFinishedProperty); }
            set { SetValue(IsPlayRecordFinishedProperty, value); }
        }

        private static void OnIsPlayRecordFinishedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ((RecordReviewControl)d).playButton.IsChecked = false;
            }
        }

        private async void RecordClick(object sender, RoutedEventArgs e)
        {
            var recorder = MediaOperate.OperateInstance;
            if (recordButton.IsChecked == true)
            {
                // Another control is recording: the one recorder is not taken from it.
                if (recorder.IsStartRecord)
                {
                    // Undo the check this click just made, so the toggle shows that this control
                    // is not recording.
                    recordButton.IsChecked = false;
                    return;
                }
                // RecordPath is read at each start, so the value current at this click is the one
                // passed to the recorder.
                recorder.InitializeRecordAudio(RecordPath);
                recorder.StartRecordAudio();
                Recording?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // The recorder writes the file once capture has stopped, in a handler posted to
                // this thread: the wait yields to it.
                recorder.StopRecordAudio();
                // Polls every 100 ms. RecordFinished is raised only after IsFinishRecord turns
                // true, so handlers run after the recorder reports the file written.
                while (!recorder.IsFinishRecord)
                {
                    await Task.Delay(100);
                }
                RecordFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        private void PlayClick(object sender, RoutedEventArgs e)
        {
            // IsChecked has already flipped when Click fires, so checked means play and unchecked
            // means stop. Unchecking from OnIsPlayRecordFinishedChanged raises no Click, and so no
            // stop request.
            PlayRecordVoice?.Invoke(this, new SolnoroBaseEventArgs { BoolValue = playButton.IsChecked == true });
        }
    }
}
