using System.Collections.Generic;
using System.Linq;

namespace Mech
{
    /// <summary>
    /// Результат расчета провода в пролете L
    /// </summary>
    public class Result
    {
        public string BaseModeName { get; }
        public double L { get; }
        public List<State> States_pue { get; set; }
        public List<State> States_mounting { get; set; }

        /// <summary>
        /// Наибольшая стрела провеса из режимов ПУЭ, м
        /// </summary>
        public double MaxSag => States_pue.Max(n => n.f);

        public Result(string baseModeName, double L, double Lпр)
        {
            BaseModeName = baseModeName;
            this.L = L;
        }
    }

    /// <summary>
    /// Режим работы провода: температура t, °C, удельная нагрузка γ, Н/м³, напряжение σ, Па, тяжение T, Н, стрела f, м
    /// </summary>
    public class State
    {
        public string ModeName { get; }
        public double t { get; }
        public double γ { get; }
        public double σ { get; set; }
        public double T { get; set; }
        public double f { get; set; }

        public State(string modeName, double t, double γ)
        {
            ModeName = modeName;
            this.t = t;
            this.γ = γ;
        }
    }

    /// <summary>
    /// Провод и его результат расчета
    /// </summary>
    internal class ResultPair
    {
        public readonly Conductor conductor;
        public readonly Result result;

        public ResultPair(Conductor conductor, Result result)
        {
            this.conductor = conductor;
            this.result = result;
        }
    }
}
