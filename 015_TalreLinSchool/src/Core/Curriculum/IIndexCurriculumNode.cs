using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    /// <summary>
    /// A <see cref="ICurriculumNode"/> that has an index, like a theme or a session.
    /// </summary>
    /// <typeparam name="TIndexKey">The type of container from which this node retrieves its indexes.</typeparam>
    public interface IIndexCurriculumNode<TIndexKey> : IIndexedCurriculumNode
        where TIndexKey : ICurriculumNode
    {
        ICurriculumContainer<TIndexKey> Container { get; }
    }

    /// <summary>
    /// Concrete node and container types that exercise the generic interfaces; every property is
    /// get-only and never assigned, so all read null or zero.
    /// </summary>
    public class TestNodeA : IIndexCurriculumNode<TestNodeA>
    {
        public ICurriculum Curriculum { get; }
        public int Index { get; }
        public ICurriculumContainer<TestNodeA> Container { get; }
    }


    public class TestNodeB : IIndexCurriculumNode<TestNodeA>
    {
        public ICurriculum Curriculum { get; }
        public int Index { get; }
        public ICurriculumContainer<TestNodeA> Container { get; }
    }

    /// <summary>
    /// Implements the container interface twice; the Children lists are explicit implementations,
    /// reachable only through each interface.
    /// </summary>
    public class TestContainer : ICurriculumContainer<TestNodeA>, ICurriculumContainer<TestNodeB>
    {
        public ICurriculum Curriculum { get; }
        List<TestNodeA> ICurriculumContainer<TestNodeA>.Children { get; }
        List<TestNodeB> ICurriculumContainer<TestNodeB>.Children { get; }
    }
}
