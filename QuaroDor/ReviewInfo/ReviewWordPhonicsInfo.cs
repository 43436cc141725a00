/*
 * Holds one phonics entry of a word: an overall value kept as text, a spelling and phoneme
 * strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ReviewInfo
{
    public class ReviewWordPhonicsInfo
    {
        [JsonProperty("overall")]
        public string Overall { get; set; }

        [JsonProperty("spell")]
        public string Spell { get; set; }

        [JsonProperty("phoneme")]
        public List<string> PhonemeList { get; set; }
    }
}
