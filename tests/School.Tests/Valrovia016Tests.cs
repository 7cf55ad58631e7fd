using TALRETRA.Math.Equation;
using Xunit;

namespace School.Tests
{
    public class Valrovia016Tests : EngineTest
    {
        [Fact]
        public void ParsesSimplifiesAndSolvesAnEquation()
        {
            var parser = new MthTermeParser();
            var eqt = new MthEquation(parser.Execute("2*x+3"), parser.Execute("7"));
            MthEquationSimplifier.SimplifyEquation(eqt);
            Assert.Equal("2", new MthEquationSolver(eqt, "x").Solve().Print(-1));
        }
    }
}
