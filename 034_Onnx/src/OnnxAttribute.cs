/*
 * Reads and writes two Onnx messages in the protobuf binary wire format. AttributeProto carries
 * one named operator attribute with scalar, byte-string, tensor, graph and list slots, and
 * ValueInfoProto pairs a value name with a TypeProto and a doc string. Both types work the same
 * way: MergeFrom(CodedInputStream) walks tags and fills fields, WriteTo emits the fields that are
 * not at their defaults, and CalculateSize must count exactly the bytes WriteTo produces so an
 * enclosing message can length-prefix them. A scalar or string equal to its default is neither
 * written nor hashed, so an unset field cannot be told apart from one holding zero or empty. Tags
 * the parser does not recognise are kept in _unknownFields and written back out, so reading and
 * then writing a message keeps them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Onnx {

#region Messages
/// <summary>
/// Attributes
///
/// A named attribute containing either singular float, integer, string, graph,
/// and tensor values, or repeated float, integer, string, graph, and tensor values.
/// An AttributeProto MUST contain the name field, and *only one* of the
/// following content fields, effectively enforcing a C/C++ union equivalent.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class AttributeProto : pb::IMessage<AttributeProto> {
  /// <summary>
  /// Shared by all callers; its factory makes a fresh empty AttributeProto, which
  /// MergeFrom(CodedInputStream) then fills from the input.
  /// </summary>
  private static readonly pb::MessageParser<AttributeProto> _parser = new pb::MessageParser<AttributeProto>(() => new AttributeProto());
  /// <summary>
  /// Holds fields whose tags match no case in MergeFrom(CodedInputStream); it stays null until the
  /// first such field arrives, which is why WriteTo, CalculateSize and GetHashCode test it for null
  /// before use.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<AttributeProto> Parser { get { return _parser; } }

  /// <summary>
  /// Looks the descriptor up by position: this message is entry 0 in OnnxReflection's message list,
  /// so the index must follow the order kept there.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::Onnx.OnnxReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AttributeProto() {
  }

  /// <summary>
  /// Strings and the ByteString S are immutable, so sharing them is enough. The three single
  /// message fields are cloned only when present, so a null stays null. Each list is replaced by
  /// its own Clone, so adding to or removing from the copy's lists leaves other's lists as they
  /// were.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AttributeProto(AttributeProto other) : this() {
    name_ = other.name_;
    refAttrName_ = other.refAttrName_;
    docString_ = other.docString_;
    type_ = other.type_;
    f_ = other.f_;
    i_ = other.i_;
    s_ = other.s_;
    T = other.t_ != null ? other.T.Clone() : null;
    G = other.g_ != null ? other.G.Clone() : null;
    SparseTensor = other.sparseTensor_ != null ? other.SparseTensor.Clone() : null;
    floats_ = other.floats_.Clone();
    ints_ = other.ints_.Clone();
    strings_ = other.strings_.Clone();
    tensors_ = other.tensors_.Clone();
    graphs_ = other.graphs_.Clone();
    sparseTensors_ = other.sparseTensors_.Clone();
    // Copies the unknown fields as well, so a clone writes the same extra records as the message
    // it came from.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Goes through the copy constructor, so changing the clone's nested tensor, graph or sparse
  /// tensor does not reach this instance.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AttributeProto Clone() {
    return new AttributeProto(this);
  }

  /// <summary>Field number for the "name" field.</summary>
  public const int NameFieldNumber = 1;
  private string name_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Name {
    get { return name_; }
    set {
      // A null value throws instead of being stored, so the Name.Length checks in GetHashCode,
      // WriteTo and CalculateSize never meet null; assign an empty string to clear the field.
      name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "ref_attr_name" field.</summary>
  public const int RefAttrNameFieldNumber = 21;
  private string refAttrName_ = "";
  /// <summary>
  /// if ref_attr_name is not empty, ref_attr_name is the attribute name in parent function.
  /// In this case, this AttributeProto does not contain data, and it's a reference of attribute
  /// in parent scope.
  /// NOTE: This should ONLY be used in function (sub-graph). It's invalid to be used in main graph.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string RefAttrName {
    get { return refAttrName_; }
    set {
      refAttrName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "doc_string" field.</summary>
  public const int DocStringFieldNumber = 13;
  private string docString_ = "";
  /// <summary>
  /// A human-readable documentation for this attribute. Markdown is allowed.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string DocString {
    get { return docString_; }
    set {
      docString_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "type" field.</summary>
  public const int TypeFieldNumber = 20;
  /// <summary>
  /// Undefined (0) is the default and counts as absent: it is not written, hashed or merged. No
  /// setter here keeps Type in step with the content field in use, so callers must set both.
  /// </summary>
  private global::Onnx.AttributeProto.Types.AttributeType type_ = global::Onnx.AttributeProto.Types.AttributeType.Undefined;
  /// <summary>
  /// The type field MUST be present for this version of the IR.
  /// For 0.0.1 versions of the IR, this field was not defined, and
  /// implementations needed to use has_field methods to determine
  /// which value field was in use.  For IR_VERSION 0.0.2 or later, this
  /// field MUST be set and match the f|i|s|t|... field in use.  This
  /// change was made to accomodate proto3 implementations.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Onnx.AttributeProto.Types.AttributeType Type {
    get { return type_; }
    set {
      type_ = value;
    }
  }

  /// <summary>Field number for the "f" field.</summary>
  public const int FFieldNumber = 2;
  /// <summary>
  /// Sent as a 4-byte fixed32 under tag 21 (field 2, wire type 5). Setting another content slot
  /// does not clear this one; every slot is stored on its own.
  /// </summary>
  private float f_;
  /// <summary>
  /// Exactly ONE of the following fields must be present for this version of the IR
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public float F {
    get { return f_; }
    set {
      f_ = value;
    }
  }

  /// <summary>Field number for the "i" field.</summary>
  public const int IFieldNumber = 3;
  /// <summary>
  /// Sent as a varint under tag 24 (field 3, wire type 0). Because int64 is not zigzag-encoded, a
  /// negative value always takes ten bytes.
  /// </summary>
  private long i_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long I {
    get { return i_; }
    set {
      i_ = value;
    }
  }

  /// <summary>Field number for the "s" field.</summary>
  public const int SFieldNumber = 4;
  /// <summary>
  /// Raw bytes, not decoded text. An empty value means absent, so an attribute whose string is
  /// empty writes nothing for S.
  /// </summary>
  private pb::ByteString s_ = pb::ByteString.Empty;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pb::ByteString S {
    get { return s_; }
    set {
      s_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "t" field.</summary>
  public const int TFieldNumber = 5;
  /// <summary>
  /// Null means absent. Unlike the scalar slots, an empty TensorProto instance still counts as
  /// present and is written as a tag with a zero-length body.
  /// </summary>
  private global::Onnx.TensorProto t_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Onnx.TensorProto T {
    get { return t_; }
    set {
      t_ = value;
    }
  }

  /// <summary>Field number for the "g" field.</summary>
  public const int GFieldNumber = 6;
  private global::Onnx.GraphProto g_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Onnx.GraphProto G {
    get { return g_; }
    set {
      g_ = value;
    }
  }

  /// <summary>Field number for the "sparse_tensor" field.</summary>
  public const int SparseTensorFieldNumber = 22;
  /// <summary>
  /// Field 22 takes a two-byte tag (178, 1), because a tag only fits in one byte for field numbers
  /// up to 15.
  /// </summary>
  private global::Onnx.SparseTensorProto sparseTensor_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Onnx.SparseTensorProto SparseTensor {
    get { return sparseTensor_; }
    set {
      sparseTensor_ = value;
    }
  }

  /// <summary>Field number for the "floats" field.</summary>
  public const int FloatsFieldNumber = 7;
  /// <summary>
  /// Tag 58 is field 7 with wire type 2, so the list is written packed as one length-prefixed run
  /// of 4-byte floats. Three floats cost 1 tag byte + 1 length byte + 12 data bytes = 14 bytes.
  /// </summary>
  private static readonly pb::FieldCodec<float> _repeated_floats_codec
      = pb::FieldCodec.ForFloat(58);
  private readonly pbc::RepeatedField<float> floats_ = new pbc::RepeatedField<float>();
  /// <summary>
  /// list of floats
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<float> Floats {
    get { return floats_; }
  }

  /// <summary>Field number for the "ints" field.</summary>
  public const int IntsFieldNumber = 8;
  /// <summary>
  /// Packed int64 list under tag 66 (field 8, wire type 2): each element is a varint inside a
  /// single length-prefixed block.
  /// </summary>
  private static readonly pb::FieldCodec<long> _repeated_ints_codec
      = pb::FieldCodec.ForInt64(66);
  private readonly pbc::RepeatedField<long> ints_ = new pbc::RepeatedField<long>();
  /// <summary>
  /// list of ints
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<long> Ints {
    get { return ints_; }
  }

  /// <summary>Field number for the "strings" field.</summary>
  public const int StringsFieldNumber = 9;
  /// <summary>
  /// Tag 74 is field 9, wire type 2. Byte strings cannot be packed, so each element gets its own
  /// tag and length.
  /// </summary>
  private static readonly pb::FieldCodec<pb::ByteString> _repeated_strings_codec
      = pb::FieldCodec.ForBytes(74);
  private readonly pbc::RepeatedField<pb::ByteString> strings_ = new pbc::RepeatedField<pb::ByteString>();
  /// <summary>
  /// list of UTF-8 strings
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<pb::ByteString> Strings {
    get { return strings_; }
  }

  /// <summary>Field number for the "tensors" field.</summary>
  public const int TensorsFieldNumber = 10;
  /// <summary>
  /// Each tensor becomes its own tag-82 record (field 10, wire type 2) and is read back with
  /// TensorProto.Parser.
  /// </summary>
  private static readonly pb::FieldCodec<global::Onnx.TensorProto> _repeated_tensors_codec
      = pb::FieldCodec.ForMessage(82, global::Onnx.TensorProto.Parser);
  private readonly pbc::RepeatedField<global::Onnx.TensorProto> tensors_ = new pbc::RepeatedField<global::Onnx.TensorProto>();
  /// <summary>
  /// list of tensors
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Onnx.TensorProto> Tensors {
    get { return tensors_; }
  }

  /// <summary>Field number for the "graphs" field.</summary>
  public const int GraphsFieldNumber = 11;
  private static readonly pb::FieldCodec<global::Onnx.GraphProto> _repeated_graphs_codec
      = pb::FieldCodec.ForMessage(90, global::Onnx.GraphProto.Parser);
  private readonly pbc::RepeatedField<global::Onnx.GraphProto> graphs_ = new pbc::RepeatedField<global::Onnx.GraphProto>();
  /// <summary>
  /// list of graph
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Onnx.GraphProto> Graphs {
    get { return graphs_; }
  }

  /// <summary>Field number for the "sparse_tensors" field.</summary>
  public const int SparseTensorsFieldNumber = 23;
  /// <summary>
  /// Tag 186 is field 23 with wire type 2; as a varint it takes two bytes, 186 then 1.
  /// </summary>
  private static readonly pb::FieldCodec<global::Onnx.SparseTensorProto> _repeated_sparseTensors_codec
      = pb::FieldCodec.ForMessage(186, global::Onnx.SparseTensorProto.Parser);
  private readonly pbc::RepeatedField<global::Onnx.SparseTensorProto> sparseTensors_ = new pbc::RepeatedField<global::Onnx.SparseTensorProto>();
  /// <summary>
  /// list of sparse tensors
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Onnx.SparseTensorProto> SparseTensors {
    get { return sparseTensors_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as AttributeProto);
  }

  /// <summary>
  /// Compares the scalars, the three message fields, the six lists and the unknown fields in turn,
  /// and returns false at the first difference. F goes through a bitwise comparer, so two NaNs with
  /// identical bits compare equal while 0.0 and -0.0 do not. The message fields use object.Equals,
  /// so null matches only null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(AttributeProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Name != other.Name) return false;
    if (RefAttrName != other.RefAttrName) return false;
    if (DocString != other.DocString) return false;
    if (Type != other.Type) return false;
    if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(F, other.F)) return false;
    if (I != other.I) return false;
    if (S != other.S) return false;
    if (!object.Equals(T, other.T)) return false;
    if (!object.Equals(G, other.G)) return false;
    if (!object.Equals(SparseTensor, other.SparseTensor)) return false;
    if(!floats_.Equals(other.floats_)) return false;
    if(!ints_.Equals(other.ints_)) return false;
    if(!strings_.Equals(other.strings_)) return false;
    if(!tensors_.Equals(other.tensors_)) return false;
    if(!graphs_.Equals(other.graphs_)) return false;
    if(!sparseTensors_.Equals(other.sparseTensors_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Starts from 1 and XORs in the hash of each singular field, skipping the same defaults WriteTo
  /// skips. The lists are mixed in without any check. Because fields Equals finds equal hash alike,
  /// equal messages get equal hashes.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Name.Length != 0) hash ^= Name.GetHashCode();
    if (RefAttrName.Length != 0) hash ^= RefAttrName.GetHashCode();
    if (DocString.Length != 0) hash ^= DocString.GetHashCode();
    if (Type != global::Onnx.AttributeProto.Types.AttributeType.Undefined) hash ^= Type.GetHashCode();
    if (F != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(F);
    if (I != 0L) hash ^= I.GetHashCode();
    if (S.Length != 0) hash ^= S.GetHashCode();
    if (t_ != null) hash ^= T.GetHashCode();
    if (g_ != null) hash ^= G.GetHashCode();
    if (sparseTensor_ != null) hash ^= SparseTensor.GetHashCode();
    hash ^= floats_.GetHashCode();
    hash ^= ints_.GetHashCode();
    hash ^= strings_.GetHashCode();
    hash ^= tensors_.GetHashCode();
    hash ^= graphs_.GetHashCode();
    hash ^= sparseTensors_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Returns the JSON rendering from the library's diagnostic formatter, which is handy for logs
  /// and debugging.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Writes the fields in ascending field-number order, 1 to 23, whatever order they are declared
  /// in above, and puts unknown fields last. Each raw tag is the precomputed value (field &lt;&lt;
  /// 3) | wire type. A singular field is skipped when it holds its default, and a message field is
  /// skipped when it is null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (Name.Length != 0) {
      // 10 = 1 << 3 | 2: field 1 with a length-delimited body.
      output.WriteRawTag(10);
      output.WriteString(Name);
    }
    if (F != 0F) {
      // 21 = 2 << 3 | 5, followed by the float as four little-endian bytes.
      output.WriteRawTag(21);
      output.WriteFloat(F);
    }
    if (I != 0L) {
      output.WriteRawTag(24);
      output.WriteInt64(I);
    }
    if (S.Length != 0) {
      output.WriteRawTag(34);
      output.WriteBytes(S);
    }
    if (t_ != null) {
      output.WriteRawTag(42);
      output.WriteMessage(T);
    }
    if (g_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(G);
    }
    // An empty list writes nothing, so these calls need no guard.
    floats_.WriteTo(output, _repeated_floats_codec);
    ints_.WriteTo(output, _repeated_ints_codec);
    strings_.WriteTo(output, _repeated_strings_codec);
    tensors_.WriteTo(output, _repeated_tensors_codec);
    graphs_.WriteTo(output, _repeated_graphs_codec);
    if (DocString.Length != 0) {
      output.WriteRawTag(106);
      output.WriteString(DocString);
    }
    if (Type != global::Onnx.AttributeProto.Types.AttributeType.Undefined) {
      // Field 20 gives 20 << 3 | 0 = 160, which as a varint takes two bytes, 160 then 1. The enum
      // goes out as its int value, so a number outside AttributeType that was read in is written
      // back unchanged.
      output.WriteRawTag(160, 1);
      output.WriteEnum((int) Type);
    }
    if (RefAttrName.Length != 0) {
      output.WriteRawTag(170, 1);
      output.WriteString(RefAttrName);
    }
    if (sparseTensor_ != null) {
      output.WriteRawTag(178, 1);
      output.WriteMessage(SparseTensor);
    }
    sparseTensors_.WriteTo(output, _repeated_sparseTensors_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// The result must match WriteTo byte for byte, because a parent message writes this value as the
  /// length prefix of the nested body. The terms are added in a different order than WriteTo uses,
  /// but the sum is the same. Fields 1 to 13 cost one tag byte and fields 20 to 23 cost two, as the
  /// 1 + and 2 + terms show.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Name.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
    }
    if (RefAttrName.Length != 0) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(RefAttrName);
    }
    if (DocString.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(DocString);
    }
    if (Type != global::Onnx.AttributeProto.Types.AttributeType.Undefined) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
    }
    if (F != 0F) {
      // One tag byte plus a fixed four-byte float, whatever the value.
      size += 1 + 4;
    }
    if (I != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(I);
    }
    if (S.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeBytesSize(S);
    }
    if (t_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(T);
    }
    if (g_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(G);
    }
    if (sparseTensor_ != null) {
      size += 2 + pb::CodedOutputStream.ComputeMessageSize(SparseTensor);
    }
    size += floats_.CalculateSize(_repeated_floats_codec);
    size += ints_.CalculateSize(_repeated_ints_codec);
    size += strings_.CalculateSize(_repeated_strings_codec);
    size += tensors_.CalculateSize(_repeated_tensors_codec);
    size += graphs_.CalculateSize(_repeated_graphs_codec);
    size += sparseTensors_.CalculateSize(_repeated_sparseTensors_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Overlays other onto this instance; a null other is ignored. A scalar or string is copied only
  /// when other holds a non-default value, so a merge can never reset a field to 0 or empty. A
  /// present message field merges into this one's, lists append, and unknown fields combine. For
  /// example, if this has I = 5 and Floats [1] and other has I = 0 and Floats [2], the result is I
  /// = 5 and Floats [1, 2].
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(AttributeProto other) {
    if (other == null) {
      return;
    }
    if (other.Name.Length != 0) {
      Name = other.Name;
    }
    if (other.RefAttrName.Length != 0) {
      RefAttrName = other.RefAttrName;
    }
    if (other.DocString.Length != 0) {
      DocString = other.DocString;
    }
    if (other.Type != global::Onnx.AttributeProto.Types.AttributeType.Undefined) {
      Type = other.Type;
    }
    if (other.F != 0F) {
      F = other.F;
    }
    if (other.I != 0L) {
      I = other.I;
    }
    if (other.S.Length != 0) {
      S = other.S;
    }
    // Creates an empty tensor first if needed, so fields already set in this T survive the merge
    // and only the fields set in other.T replace them.
    if (other.t_ != null) {
      if (t_ == null) {
        t_ = new global::Onnx.TensorProto();
      }
      T.MergeFrom(other.T);
    }
    if (other.g_ != null) {
      if (g_ == null) {
        g_ = new global::Onnx.GraphProto();
      }
      G.MergeFrom(other.G);
    }
    if (other.sparseTensor_ != null) {
      if (sparseTensor_ == null) {
        sparseTensor_ = new global::Onnx.SparseTensorProto();
      }
      SparseTensor.MergeFrom(other.SparseTensor);
    }
    floats_.Add(other.floats_);
    ints_.Add(other.ints_);
    strings_.Add(other.strings_);
    tensors_.Add(other.tensors_);
    graphs_.Add(other.graphs_);
    sparseTensors_.Add(other.sparseTensors_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Reads tags until ReadTag returns 0, which happens at the end of the input or of the current
  /// length-limited nested message. For a singular scalar or string that occurs twice, the last
  /// value wins. A message field that occurs twice is merged into the instance already held.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // MergeFieldFrom reads the field's payload as well as keeping it, so the next ReadTag
          // starts at a tag and not in the middle of a value.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          Name = input.ReadString();
          break;
        }
        case 21: {
          F = input.ReadFloat();
          break;
        }
        case 24: {
          I = input.ReadInt64();
          break;
        }
        case 34: {
          S = input.ReadBytes();
          break;
        }
        // Reuses an existing t_, so two records for field 5 merge instead of the second replacing
        // the first.
        case 42: {
          if (t_ == null) {
            t_ = new global::Onnx.TensorProto();
          }
          input.ReadMessage(t_);
          break;
        }
        case 50: {
          if (g_ == null) {
            g_ = new global::Onnx.GraphProto();
          }
          input.ReadMessage(g_);
          break;
        }
        // Both encodings of field 7 are accepted: 58 is the packed list and 61 is a single
        // unpacked fixed32 float. AddEntriesFrom tells them apart by the tag.
        case 58:
        case 61: {
          floats_.AddEntriesFrom(input, _repeated_floats_codec);
          break;
        }
        // 66 is the packed int64 list and 64 is a single unpacked varint element.
        case 66:
        case 64: {
          ints_.AddEntriesFrom(input, _repeated_ints_codec);
          break;
        }
        case 74: {
          strings_.AddEntriesFrom(input, _repeated_strings_codec);
          break;
        }
        case 82: {
          tensors_.AddEntriesFrom(input, _repeated_tensors_codec);
          break;
        }
        case 90: {
          graphs_.AddEntriesFrom(input, _repeated_graphs_codec);
          break;
        }
        case 106: {
          DocString = input.ReadString();
          break;
        }
        // Assigns type_ directly through a cast, so an enum number that AttributeType does not
        // name is kept as it is rather than refused.
        case 160: {
          type_ = (global::Onnx.AttributeProto.Types.AttributeType) input.ReadEnum();
          break;
        }
        case 170: {
          RefAttrName = input.ReadString();
          break;
        }
        // Like t_ and g_, an existing sparse tensor is reused, so repeated records merge into it.
        case 178: {
          if (sparseTensor_ == null) {
            sparseTensor_ = new global::Onnx.SparseTensorProto();
          }
          input.ReadMessage(sparseTensor_);
          break;
        }
        case 186: {
          sparseTensors_.AddEntriesFrom(input, _repeated_sparseTensors_codec);
          break;
        }
      }
    }
  }

  #region Nested types
  /// <summary>Container for nested types declared in the AttributeProto message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class Types {
    /// <summary>
    /// Note: this enum is structurally identical to the OpSchema::AttrType
    /// enum defined in schema.h.  If you rev one, you likely need to rev the other.
    /// </summary>
    internal enum AttributeType {
      /// <summary>
      /// Zero is the default, so a new AttributeProto starts with Type = Undefined and writes no
      /// type tag.
      /// </summary>
      [pbr::OriginalName("UNDEFINED")] Undefined = 0,
      [pbr::OriginalName("FLOAT")] Float = 1,
      [pbr::OriginalName("INT")] Int = 2,
      [pbr::OriginalName("STRING")] String = 3,
      [pbr::OriginalName("TENSOR")] Tensor = 4,
      [pbr::OriginalName("GRAPH")] Graph = 5,
      /// <summary>
      /// Value 11 sits between Graph and Floats only in declaration order. The number, not the
      /// position, is what goes on the wire, so changing a number changes how existing data is
      /// read.
      /// </summary>
      [pbr::OriginalName("SPARSE_TENSOR")] SparseTensor = 11,
      [pbr::OriginalName("FLOATS")] Floats = 6,
      [pbr::OriginalName("INTS")] Ints = 7,
      [pbr::OriginalName("STRINGS")] Strings = 8,
      [pbr::OriginalName("TENSORS")] Tensors = 9,
      [pbr::OriginalName("GRAPHS")] Graphs = 10,
      [pbr::OriginalName("SPARSE_TENSORS")] SparseTensors = 12,
    }

  }
  #endregion

}

/// <summary>
/// Pairs a value name with an optional TypeProto and a doc string, and keeps the same parse, write,
/// size and merge rules as AttributeProto, with tags 10, 18 and 26 for fields 1 to 3.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
internal sealed class ValueInfoProto : pb::IMessage<ValueInfoProto> {
  private static readonly pb::MessageParser<ValueInfoProto> _parser = new pb::MessageParser<ValueInfoProto>(() => new ValueInfoProto());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ValueInfoProto> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Entry 1 of OnnxReflection's message list; the index must follow the order kept there.
    get { return global::Onnx.OnnxReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ValueInfoProto() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ValueInfoProto(ValueInfoProto other) : this() {
    name_ = other.name_;
    // Type is cloned only when present, so the copy's type can change without affecting other, and
    // a null stays null.
    Type = other.type_ != null ? other.Type.Clone() : null;
    docString_ = other.docString_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ValueInfoProto Clone() {
    return new ValueInfoProto(this);
  }

  /// <summary>Field number for the "name" field.</summary>
  public const int NameFieldNumber = 1;
  private string name_ = "";
  /// <summary>
  /// This field MUST be present in this version of the IR.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Name {
    get { return name_; }
    set {
      name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "type" field.</summary>
  public const int TypeFieldNumber = 2;
  /// <summary>
  /// Null means no type information. An empty TypeProto, unlike null, is still written as a tag
  /// with a zero-length body.
  /// </summary>
  private global::Onnx.TypeProto type_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Onnx.TypeProto Type {
    get { return type_; }
    set {
      type_ = value;
    }
  }

  /// <summary>Field number for the "doc_string" field.</summary>
  public const int DocStringFieldNumber = 3;
  private string docString_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string DocString {
    get { return docString_; }
    set {
      docString_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ValueInfoProto);
  }

  /// <summary>
  /// Compares the name, then the nested TypeProto by value through object.Equals (null matches only
  /// null), then the doc string and the unknown fields, and stops at the first difference.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ValueInfoProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Name != other.Name) return false;
    if (!object.Equals(Type, other.Type)) return false;
    if (DocString != other.DocString) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// XORs the hashes of the non-default fields into a seed of 1, skipping what WriteTo skips, so
  /// messages that Equals finds equal hash alike.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Name.Length != 0) hash ^= Name.GetHashCode();
    if (type_ != null) hash ^= Type.GetHashCode();
    if (DocString.Length != 0) hash ^= DocString.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Tags 10, 18 and 26 are fields 1, 2 and 3, each length-delimited (wire type 2). They are
  /// written in that order, with unknown fields last.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (Name.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(Name);
    }
    if (type_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(Type);
    }
    if (DocString.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(DocString);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// Every field here has a one-byte tag. The total must equal what WriteTo emits, since a parent
  /// uses it as this message's length prefix.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Name.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
    }
    if (type_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Type);
    }
    if (DocString.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(DocString);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Copies Name and DocString only when they are non-empty in other, and merges other's Type into
  /// this one's, creating an empty TypeProto first if needed; a null other changes nothing.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ValueInfoProto other) {
    if (other == null) {
      return;
    }
    if (other.Name.Length != 0) {
      Name = other.Name;
    }
    if (other.type_ != null) {
      if (type_ == null) {
        type_ = new global::Onnx.TypeProto();
      }
      Type.MergeFrom(other.Type);
    }
    if (other.DocString.Length != 0) {
      DocString = other.DocString;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Same loop as in AttributeProto: a second type record (tag 18) merges into the TypeProto
  /// already held, while a later name or doc string replaces the earlier one.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          Name = input.ReadString();
          break;
        }
        case 18: {
          if (type_ == null) {
            type_ = new global::Onnx.TypeProto();
          }
          input.ReadMessage(type_);
          break;
        }
        case 26: {
          DocString = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
