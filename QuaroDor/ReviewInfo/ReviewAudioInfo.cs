using Newtonsoft.Json;

namespace ReviewInfo
{
    /// <summary>音频参数类
    /// 
    /// </summary>
    public class ReviewAudioInfo
    {
        /// <summary>编码格式 波形声音 wav
        /// </summary>
        [JsonProperty("audioType")]
        public string AudioType { get; set; } = "wav";

        /// <summary>声道数量
        /// </summary>
        [JsonProperty("channel")]
        public int Channel { get; set; } = 1;

        /// <summary>样本位数
        /// </summary>
        [JsonProperty("sampleBytes")]
        public int SampleBytes { get; set; } = 2;

        /// <summary>采样率
        /// </summary>
        [JsonProperty("sampleRate")]
        public int SampleRate { get; set; } = 16000;
    }
}
