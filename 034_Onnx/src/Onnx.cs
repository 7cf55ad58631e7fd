// Written for this project from the callers in OnnxAttribute.cs: the file descriptor and the message classes
// it refers to (TensorProto, GraphProto, SparseTensorProto, TypeProto), in the generated style of that file.
// Only what AttributeProto and ValueInfoProto use is declared; the fields of these four messages are not,
// so their content is kept as unknown fields and written back unchanged.
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Onnx {

/// <summary>Holder for reflection information generated from onnx.proto</summary>
internal static partial class OnnxReflection {

  #region Descriptor
  /// <summary>File descriptor for onnx.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    // The static constructor runs before the first read of this getter, so it never hands back an
    // unset field; if building the descriptor throws, that read and every later one fail with
    // TypeInitializationException.
    get { return descriptor; }
  }
  /// <summary>
  /// Set once by the static constructor and then only read, by this getter and through it by each
  /// message class's Descriptor.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// Decodes the serialized proto file held in the Base64 text below and binds each of its messages
  /// to a C# class and parser; the text and the class list must describe the same messages in the
  /// same order.
  /// </summary>
  static OnnxReflection() {
    // Message order: AttributeProto (0), ValueInfoProto (1), TensorProto, GraphProto, SparseTensorProto, TypeProto.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "Cgpvbm54LnByb3RvEgRvbm54IuAFCg5BdHRyaWJ1dGVQcm90bxISCgRuYW1l",
          "GAEgASgJUgRuYW1lEiIKDXJlZl9hdHRyX25hbWUYFSABKAlSC3JlZkF0dHJO",
          "YW1lEh0KCmRvY19zdHJpbmcYDSABKAlSCWRvY1N0cmluZxI2CgR0eXBlGBQg",
          "ASgOMiIub25ueC5BdHRyaWJ1dGVQcm90by5BdHRyaWJ1dGVUeXBlUgR0eXBl",
          "EgwKAWYYAiABKAJSAWYSDAoBaRgDIAEoA1IBaRIMCgFzGAQgASgMUgFzEh8K",
          "AXQYBSABKAsyES5vbm54LlRlbnNvclByb3RvUgF0Eh4KAWcYBiABKAsyEC5v",
          "bm54LkdyYXBoUHJvdG9SAWcSPAoNc3BhcnNlX3RlbnNvchgWIAEoCzIXLm9u",
          "bnguU3BhcnNlVGVuc29yUHJvdG9SDHNwYXJzZVRlbnNvchIWCgZmbG9hdHMY",
          "ByADKAJSBmZsb2F0cxISCgRpbnRzGAggAygDUgRpbnRzEhgKB3N0cmluZ3MY",
          "CSADKAxSB3N0cmluZ3MSKwoHdGVuc29ycxgKIAMoCzIRLm9ubnguVGVuc29y",
          "UHJvdG9SB3RlbnNvcnMSKAoGZ3JhcGhzGAsgAygLMhAub25ueC5HcmFwaFBy",
          "b3RvUgZncmFwaHMSPgoOc3BhcnNlX3RlbnNvcnMYFyADKAsyFy5vbm54LlNw",
          "YXJzZVRlbnNvclByb3RvUg1zcGFyc2VUZW5zb3JzIrgBCg1BdHRyaWJ1dGVU",
          "eXBlEg0KCVVOREVGSU5FRBAAEgkKBUZMT0FUEAESBwoDSU5UEAISCgoGU1RS",
          "SU5HEAMSCgoGVEVOU09SEAQSCQoFR1JBUEgQBRIRCg1TUEFSU0VfVEVOU09S",
          "EAsSCgoGRkxPQVRTEAYSCAoESU5UUxAHEgsKB1NUUklOR1MQCBILCgdURU5T",
          "T1JTEAkSCgoGR1JBUEhTEAoSEgoOU1BBUlNFX1RFTlNPUlMQDCJoCg5WYWx1",
          "ZUluZm9Qcm90bxISCgRuYW1lGAEgASgJUgRuYW1lEiMKBHR5cGUYAiABKAsy",
          "Dy5vbm54LlR5cGVQcm90b1IEdHlwZRIdCgpkb2Nfc3RyaW5nGAMgASgJUglk",
          "b2NTdHJpbmciDQoLVGVuc29yUHJvdG8iDAoKR3JhcGhQcm90byITChFTcGFy",
          "c2VUZW5zb3JQcm90byILCglUeXBlUHJvdG9iBnByb3RvMw=="));
    // The empty array says the file imports no other proto file. Each entry pairs a class with its
    // parser and the C# names of its fields in field order, and AttributeProto also names its
    // nested enum type. The last four entries give no names, so none of their fields maps to a
    // property. The getters below read MessageTypes by position, so reordering this list breaks
    // them.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::Onnx.AttributeProto), global::Onnx.AttributeProto.Parser, new[]{ "Name", "RefAttrName", "DocString", "Type", "F", "I", "S", "T", "G", "SparseTensor", "Floats", "Ints", "Strings", "Tensors", "Graphs", "SparseTensors" }, null, new[]{ typeof(global::Onnx.AttributeProto.Types.AttributeType) }, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Onnx.ValueInfoProto), global::Onnx.ValueInfoProto.Parser, new[]{ "Name", "Type", "DocString" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Onnx.TensorProto), global::Onnx.TensorProto.Parser, null, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Onnx.GraphProto), global::Onnx.GraphProto.Parser, null, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Onnx.SparseTensorProto), global::Onnx.SparseTensorProto.Parser, null, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Onnx.TypeProto), global::Onnx.TypeProto.Parser, null, null, null, null, null)
        }));
  }
  #endregion

}
#region Messages

/// <summary>
/// Holds its whole content as unknown fields: parsing has no case for any tag, so reading, merging,
/// comparing, hashing, sizing and writing all work on _unknownFields alone. The three classes after
/// it follow the same pattern with their own descriptor index.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class TensorProto : pb::IMessage<TensorProto> {
  /// <summary>
  /// The factory makes an empty instance for each parse, which MergeFrom(CodedInputStream) then
  /// fills.
  /// </summary>
  private static readonly pb::MessageParser<TensorProto> _parser = new pb::MessageParser<TensorProto>(() => new TensorProto());
  /// <summary>
  /// Null until a field is read or merged in; null stands for an empty message, and each method
  /// below checks for it before use.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<TensorProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 is this class's position in the class list of OnnxReflection's static constructor;
    // reordering that list requires changing this number.
    get { return global::Onnx.OnnxReflection.Descriptor.MessageTypes[2]; }
  }

  /// <summary>
  /// Explicit so that code holding the message as IMessage reaches the same static descriptor.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public TensorProto() {
  }

  /// <summary>
  /// Reads other's field directly, so a null argument throws NullReferenceException instead of
  /// giving an empty copy.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public TensorProto(TensorProto other) : this() {
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Goes through the copy constructor, so the result carries the same unknown fields.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public TensorProto Clone() {
    return new TensorProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as cast yields null for any object that is not a TensorProto, and the typed overload
    // returns false for null.
    return Equals(other as TensorProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(TensorProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // A message always equals itself, so the field comparison is skipped.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // The static object.Equals counts two null sets, that is two empty messages, as equal and one
    // null against one set as unequal; otherwise the sets compare themselves.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Stays 1 when there are no unknown fields, so every empty instance hashes alike, as Equals
    // requires since it finds any two empty instances equal.
    int hash = 1;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Formats the message as JSON text for logs and the debugger, using the descriptor above.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // With no unknown fields nothing is written, so an empty message takes zero bytes.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Must equal the byte count WriteTo produces: a message that embeds this one writes the count
    // as a length prefix ahead of those bytes. Both methods read the same set, so they agree; an
    // empty message gives 0.
    int size = 0;
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(TensorProto other) {
    // Merging from null leaves this message unchanged.
    if (other == null) {
      return;
    }
    // The call returns the set to keep, which can differ from the field when this message had none
    // yet, so the result is assigned back.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, or of the enclosing length-limited field when
    // this message is nested, and that ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    // There is no case, so each tag reaches default. Giving a field its own property would need a
    // case for its tag here; for field 1 with wire type 2 the tag is (1 << 3) | 2 = 10.
    switch(tag) {
        default:
          // Reads the value that belongs to the tag just read and stores it under that tag; it
          // relies on ReadTag having run right before it.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
      }
    }
  }

}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class GraphProto : pb::IMessage<GraphProto> {
  private static readonly pb::MessageParser<GraphProto> _parser = new pb::MessageParser<GraphProto>(() => new GraphProto());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<GraphProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3, the fourth entry of the class list in OnnxReflection.
    get { return global::Onnx.OnnxReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public GraphProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public GraphProto(GraphProto other) : this() {
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public GraphProto Clone() {
    return new GraphProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as GraphProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(GraphProto other) {
    // Null never equals an instance, not even an empty one whose own field is null.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Hash and Equals both rest on _unknownFields alone, so two graphs holding equal unknown
    // fields give the same hash.
    int hash = 1;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(GraphProto other) {
    if (other == null) {
      return;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    // For example, field 2 as a varint arrives as tag (2 << 3) | 0 = 16 and, lacking a case, is
    // stored as an unknown field.
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
      }
    }
  }

}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class SparseTensorProto : pb::IMessage<SparseTensorProto> {
  private static readonly pb::MessageParser<SparseTensorProto> _parser = new pb::MessageParser<SparseTensorProto>(() => new SparseTensorProto());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<SparseTensorProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 4, matching the fifth entry of the class list in OnnxReflection.
    get { return global::Onnx.OnnxReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SparseTensorProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SparseTensorProto(SparseTensorProto other) : this() {
    // The copy takes its unknown fields from other; the empty constructor it chains to sets
    // nothing.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SparseTensorProto Clone() {
    return new SparseTensorProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as SparseTensorProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(SparseTensorProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    // Zero when nothing has been read, matching the empty output of WriteTo.
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(SparseTensorProto other) {
    if (other == null) {
      return;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
      }
    }
  }

}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class TypeProto : pb::IMessage<TypeProto> {
  private static readonly pb::MessageParser<TypeProto> _parser = new pb::MessageParser<TypeProto>(() => new TypeProto());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<TypeProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 5, the last entry of the class list in OnnxReflection.
    get { return global::Onnx.OnnxReflection.Descriptor.MessageTypes[5]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public TypeProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public TypeProto(TypeProto other) : this() {
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public TypeProto Clone() {
    return new TypeProto(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as TypeProto);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(TypeProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(TypeProto other) {
    if (other == null) {
      return;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // Reads tags until ReadTag gives 0; a truncated or malformed input makes the stream throw,
    // leaving in place the fields already stored.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Every field of a type description ends up here, since this class declares none of its
          // own.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
