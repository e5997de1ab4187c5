namespace Mech
{
    /// <summary>
    /// Промежуточная опора на базе стойки. Величины в СИ: м, м², Н∙м, кг.
    /// </summary>
    public class IntermediatePole
    {
        public string Name { get; }

        /// <summary>
        /// Расчетный изгибающий момент стойки, Н∙м
        /// </summary>
        public double Mст { get; }

        /// <summary>
        /// Длина стойки с заглублением, м
        /// </summary>
        public double Hст { get; }

        /// <summary>
        /// Заглубление, м
        /// </summary>
        public double H1 { get; }

        /// <summary>
        /// Высота надземной части, м
        /// </summary>
        public double H => Hст - H1;

        /// <summary>
        /// Площадь стойки под ветром, м²
        /// </summary>
        public double A { get; }

        /// <summary>
        /// Масса надземной части, кг
        /// </summary>
        public double G1 { get; }

        /// <summary>
        /// Прогиб вершины стойки, м
        /// </summary>
        public double f { get; }

        /// <summary>
        /// Прогиб в центре тяжести надземной части (H/2) при линейной форме прогиба, как в Engine.GetShoulder, м
        /// </summary>
        public double f1 => f / 2;

        /// <summary>
        /// Коэффициент динамичности (ПУЭ 2.5.60)
        /// </summary>
        public double β { get; }

        /// <summary>
        /// Аэродинамический коэффициент стойки (ПУЭ 2.5.59)
        /// </summary>
        public double Cx0 { get; }

        public IntermediatePole(string id, double moment, double length, double depth, double area, double aboveground_weight,
            double flexure, double beta, double aerodynamic_coeff)
        {
            Name = id;
            Mст = moment;
            Hст = length;
            H1 = depth;
            A = area;
            G1 = aboveground_weight;
            f = flexure;
            β = beta;
            Cx0 = aerodynamic_coeff;
        }

        /// <summary>
        /// Запись характеристик опоры в отчет
        /// </summary>
        public void WriteToPDF(OutPDF pdf)
        {
            pdf.WriteHeader("Промежуточная опора", 2);
            pdf.WriteLn($"Стойка {Name}:\tH_[ст] = {Hст} м;\tH_[1] = {H1} м - заглубление;\tH = H_[ст] - H_[1] = {H} м");
            pdf.WriteLn($"M_[ст] = {Mст} Н∙м;\tA = {A} м^[2];\tC_[x0] = {Cx0};\tβ = {β};\tG_[1] = {G1} кг;\tf = {f} м;\tf_[1] = f/2 = {f1} м");
        }
    }
}
