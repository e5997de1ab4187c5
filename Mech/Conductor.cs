using System;

namespace Mech
{
    /// <summary>
    /// Провод (кабель) магистрали ВЛ. Все величины в СИ: м, м², Па, Н, кг/м.
    /// </summary>
    public class Conductor
    {
        /// <summary>
        /// Исходный режим уравнения состояния провода
        /// </summary>
        public enum InitialMode { unknown, tminMode, pmaxMode, aatMode }

        /// <summary>
        /// Выбранный исходный режим (рабочая переменная Engine.CalculateConductor)
        /// </summary>
        public static InitialMode Mode;

        public string Name { get; }
        public double Diam { get; }
        public double Mass { get; }
        public double S { get; }
        public double E { get; }
        public double α { get; }
        public double Tmax { get; }
        public double T_max_сг { get; }
        public double T_max_сг_вибр { get; }
        public double Tн { get; }
        public double H { get; }
        public double Voltage { get; }
        public double Clearance_pop { get; }
        public double Clearance_unpop { get; }
        public double Offset_X { get; }

        public double σ_max => Tmax / S;
        public double σ_max_сг => T_max_сг / S;
        public double σ_max_сг_вибр => T_max_сг_вибр / S;
        public double σ_н => Tн / S;
        public double T_p_доп => Math.Min(Tmax, Tн);
        public double σ_p_доп => T_p_доп / S;
        public double T_сг_доп => Math.Min(Math.Min(T_max_сг_вибр, T_max_сг), Tн);
        public double σ_сг_доп => T_сг_доп / S;

        /// <summary>
        /// Коэффициент лобового сопротивления без гололеда: 1,1 при d ≥ 20 мм, иначе 1,2 (ПУЭ 2.5.52)
        /// </summary>
        public double Cx => Diam >= 0.020 ? 1.1 : 1.2;

        /// <summary>
        /// Коэффициент лобового сопротивления провода, покрытого гололедом (ПУЭ 2.5.52)
        /// </summary>
        public double Cxг => 1.2;

        public Conductor(string name, double diam, double mass, double S, double E, double α, double Tmax, double T_max_сг,
            double T_max_сг_вибр, double Tн, double H, double voltage, double clearance_pop, double clearance_unpop, double offset_X)
        {
            Name = name;
            Diam = diam;
            Mass = mass;
            this.S = S;
            this.E = E;
            this.α = α;
            this.Tmax = Tmax;
            this.T_max_сг = T_max_сг;
            this.T_max_сг_вибр = T_max_сг_вибр;
            this.Tн = Tн;
            this.H = H;
            Voltage = voltage;
            Clearance_pop = clearance_pop;
            Clearance_unpop = clearance_unpop;
            Offset_X = offset_X;
        }

        /// <summary>
        /// Допустимый габарит до земли для типа местности (ПУЭ табл. 2.5.18)
        /// </summary>
        public double GetClearance(LineEnvironment.TypeOfTerrain t)
        {
            return t == LineEnvironment.TypeOfTerrain.Populated ? Clearance_pop : Clearance_unpop;
        }

        /// <summary>
        /// α_w - неравномерность ветрового давления по пролету, W в Па (ПУЭ 2.5.52, линейная интерполяция)
        /// </summary>
        public double a_w(double W)
        {
            return Interpolate(W, new double[] { 200, 240, 280, 300, 320, 360, 400, 500, 580 },
                new double[] { 1, 0.94, 0.88, 0.85, 0.83, 0.80, 0.76, 0.71, 0.70 });
        }

        /// <summary>
        /// K_l - влияние длины пролета L, м, на ветровую нагрузку (ПУЭ 2.5.52, линейная интерполяция)
        /// </summary>
        public double k_l(double L)
        {
            return Interpolate(L, new double[] { 50, 100, 150, 250 }, new double[] { 1.2, 1.1, 1.05, 1.0 });
        }

        /// <summary>
        /// Нормативная линейная гололедная нагрузка, Н/м (ПУЭ 2.5.53)
        /// </summary>
        public double Pгн(LineEnvironment env)
        {
            return Math.PI * env.k_i * env.k_d * env.Bэ * (Diam + env.k_i * env.k_d * env.Bэ) * env.ρ * env.g;
        }

        /// <summary>
        /// Нормативная ветровая нагрузка без гололеда, Н/м (ПУЭ 2.5.52)
        /// </summary>
        public double Pw0н(LineEnvironment env, double L)
        {
            return a_w(env.W0) * k_l(L) * env.k_w * Cx * env.W0 * Diam * Math.Pow(Math.Sin(env.φ), 2);
        }

        /// <summary>
        /// Нормативная ветровая нагрузка при гололеде, Н/м (ПУЭ 2.5.52)
        /// </summary>
        public double Pwгн(LineEnvironment env, double L)
        {
            return a_w(env.Wг) * k_l(L) * env.k_w * Cxг * env.Wг * (Diam + 2 * env.k_i * env.k_d * env.Bу) * Math.Pow(Math.Sin(env.φ), 2);
        }

        /// <summary>
        /// Решение уравнения состояния провода для пролета L:
        /// σ - Eγ²L²/(24σ²) = σ0 - Eγ0²L²/(24σ0²) - αE(t - t0).
        /// Возвращает σ, Па, в режиме (t, γ) по исходному режиму (t0, γ0, σ0), либо 0, если положительного корня нет.
        /// </summary>
        public double FindRoot(double L, double t0, double γ0, double σ0, double t, double γ)
        {
            // σ³ - Aσ² - B = 0 имеет единственный положительный корень при B > 0; Ньютон от верхней
            // границы A⁺ + ∛B сходится к нему монотонно (функция выпукла правее корня).
            double A = σ0 - E * Math.Pow(γ0 * L, 2) / (24 * σ0 * σ0) - α * E * (t - t0);
            double B = E * Math.Pow(γ * L, 2) / 24;
            double σ = Math.Max(A, 0) + Math.Pow(B, 1.0 / 3);
            for (int i = 0; i < 100; i++)
            {
                double dσ = (σ * σ * (σ - A) - B) / (σ * (3 * σ - 2 * A));
                σ -= dσ;
                if (!(Math.Abs(dσ) > 1e-9 * σ))
                {
                    break;
                }
            }
            return σ > 0 && !double.IsInfinity(σ) ? σ : 0;
        }

        private static double Interpolate(double x, double[] xs, double[] ys)
        {
            if (x <= xs[0])
            {
                return ys[0];
            }
            for (int i = 1; i < xs.Length; i++)
            {
                if (x <= xs[i])
                {
                    return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
                }
            }
            return ys[ys.Length - 1];
        }
    }

    /// <summary>
    /// Провод ответвления к вводу (ВЛ до 1 кВ)
    /// </summary>
    public class Branch : Conductor
    {
        /// <summary>
        /// Пролет ответвления, м
        /// </summary>
        public double Span { get; }

        public Branch(string name, double diam, double mass, double S, double E, double α, double Tmax, double T_max_сг,
            double T_max_сг_вибр, double Tн, double H, double span)
            : base(name, diam, mass, S, E, α, Tmax, T_max_сг, T_max_сг_вибр, Tн, H, 400, 0, 0, 0)
        {
            Span = span;
        }
    }
}
