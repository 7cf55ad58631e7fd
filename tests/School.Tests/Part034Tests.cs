/*
 * Serializes an ONNX AttributeProto with Google.Protobuf and parses it back, then checks
 * field-by-field equality, the repeated ints, that the nested tensor re-encodes to its original
 * two bytes, and that ToString's JSON names the enum type INTS.
 */
using Google.Protobuf;
using Onnx;
using Xunit;

namespace School.Tests
{
    public class Part034Tests
    {
        [Fact]
        public void AttributeProtoWritesAndReadsBack()
        {
            // The tensor's own fields are not declared: its bytes (dims = 3) must come back unchanged.
            var attribute = new AttributeProto { Name = "kernel_shape", Type = AttributeProto.Types.AttributeType.Ints, T = TensorProto.Parser.ParseFrom(new byte[] { 8, 3 }) };
            attribute.Ints.Add(new long[] { 3, 3 });
            attribute.Floats.Add(0.5f);

            var read = AttributeProto.Parser.ParseFrom(attribute.ToByteArray());

            Assert.Equal(attribute, read);
            Assert.Equal(new long[] { 3, 3 }, read.Ints);
            Assert.Equal(new byte[] { 8, 3 }, read.T.ToByteArray());
            Assert.Contains("\"type\": \"INTS\"", read.ToString());
        }
    }
}
