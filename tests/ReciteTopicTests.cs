using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Newtonsoft.Json;
using RenraVex;
using Xunit;

namespace NorvoZa.Tests
{
    public class ReciteTopicTests
    {
        [Fact]
        public void SavedTopicListReadsBackWithItsAnswers()
        {
            // Both recite tests save their topics as SaveContentInfo does and, on the next visit,
            // read them back as GetContentInfo does and take each over by sentence id and type.
            var saved = new BindableCollection<TestingTopicInfo>
            {
                new TestingTopicInfo { TopicId = 7, TopicType = 5, MyTopicAnswer = "I like apples.", TopicScore = 100, IsAnswerTopic = true },
                new TestingTopicInfo { TopicId = 7, TopicType = 2, MyTopicAnswer = "I like apple", TopicScore = 67, IsAnswerTopic = true },
            };
            var read = JsonConvert.DeserializeObject<List<TestingTopicInfo>>(JsonConvert.SerializeObject(saved));

            var order = read.SingleOrDefault(l => l.TopicId == 7 && l.TopicType == 5);
            var fill = read.SingleOrDefault(l => l.TopicId == 7 && l.TopicType == 2);
            Assert.Equal(("I like apples.", 100, true), (order?.MyTopicAnswer, order?.TopicScore ?? 0, order?.IsAnswerTopic ?? false));
            Assert.Equal(("I like apple", 67, true), (fill?.MyTopicAnswer, fill?.TopicScore ?? 0, fill?.IsAnswerTopic ?? false));
        }
    }
}
