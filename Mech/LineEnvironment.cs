using System;

namespace Mech
{
    /// <summary>
    /// Климатические условия и нормативные коэффициенты расчета ВЛ по ПУЭ (7-е изд.).
    /// Производные величины вычисляются при каждом чтении из текущих районов.
    /// </summary>
    public class LineEnvironment : ICloneable
    {
        /// <summary>
        /// Тип местности для габаритов (ПУЭ табл. 2.5.18)
        /// </summary>
        public enum TypeOfTerrain { Populated, Unpopulated }

        /// <summary>
        /// Тип местности по ветру (ПУЭ 2.5.44)
        /// </summary>
        public enum TypeOfTerrainByWind { A, B, C }

        public int WindRegion { get; set; }
        public int IceRegion { get; set; }
        public double tсг { get; set; }
        public double tmin { get; set; }
        public double tmax { get; set; }
        public double γ_pw { get; set; }
        public double γ_pг { get; set; }
        public TypeOfTerrain typeOfTerrain { get; set; }
        public TypeOfTerrainByWind typeOfTerrainByWind { get; set; }

        /// <summary>
        /// Угол между направлением ветра и осью ВЛ, рад
        /// </summary>
        public double φ { get; set; } = Math.PI / 2;

        public LineEnvironment()
        {
        }

        public LineEnvironment(int windRegion, int iceRegion, double tсг, double tmin, double tmax, double γ_pw, double γ_pг,
            TypeOfTerrain typeOfTerrain, TypeOfTerrainByWind typeOfTerrainByWind)
        {
            WindRegion = windRegion;
            IceRegion = iceRegion;
            this.tсг = tсг;
            this.tmin = tmin;
            this.tmax = tmax;
            this.γ_pw = γ_pw;
            this.γ_pг = γ_pг;
            this.typeOfTerrain = typeOfTerrain;
            this.typeOfTerrainByWind = typeOfTerrainByWind;
        }

        /// <summary>
        /// Нормативное ветровое давление по району, Па (ПУЭ табл. 2.5.1)
        /// </summary>
        public double W0 => new double[] { 400, 500, 650, 800, 1000, 1250, 1500 }[WindRegion - 1];

        /// <summary>
        /// Нормативное ветровое давление при гололеде, Па: 0,25·W0, для ВЛ до 20 кВ не менее 200 Па (ПУЭ 2.5.43)
        /// </summary>
        public double Wг => Math.Max(0.25 * W0, 200);

        /// <summary>
        /// Нормативная толщина стенки гололеда, м: I - 10 мм ... VII - 40 мм (ПУЭ табл. 2.5.3)
        /// </summary>
        public double Bэ => (5 + 5 * IceRegion) / 1000.0;

        /// <summary>
        /// Толщина стенки гололеда в площади сечения для ветра при гололеде - та же b_э (ПУЭ 2.5.52)
        /// </summary>
        public double Bу => Bэ;

        /// <summary>
        /// Температура при гололеде, °C: -5, при среднегодовой -5 и ниже -10 (ПУЭ 2.5.51)
        /// </summary>
        public double tг => tсг <= -5 ? -10 : -5;

        /// <summary>
        /// Температура при нормативном ветровом давлении W0, °C: по тому же правилу (ПУЭ 2.5.51)
        /// </summary>
        public double tw0 => tг;

        /// <summary>
        /// Ускорение свободного падения, м/с² (ПУЭ 2.5.53)
        /// </summary>
        public double g => 9.8;

        /// <summary>
        /// Плотность льда, кг/м³ (ПУЭ 2.5.53)
        /// </summary>
        public double ρ => 900;

        /// <summary>
        /// Изменение ветрового давления по высоте до 15 м для типа местности A, B, C (ПУЭ табл. 2.5.2)
        /// </summary>
        public double k_w => new[] { 1.0, 0.65, 0.40 }[(int)typeOfTerrainByWind];

        /// <summary>
        /// Изменение толщины стенки гололеда по высоте до 25 м и при диаметре 10 мм (ПУЭ 2.5.53, табл. 2.5.4)
        /// </summary>
        public double k_i => 1;
        public double k_d => 1;

        /// <summary>
        /// Коэффициент надежности по ветровой нагрузке (ПУЭ 2.5.54)
        /// </summary>
        public double γ_fw => 1.1;

        /// <summary>
        /// Коэффициент надежности по гололедной нагрузке: 1,3 для районов I-II, 1,6 для III и выше (ПУЭ 2.5.55)
        /// </summary>
        public double γ_fг => IceRegion <= 2 ? 1.3 : 1.6;

        /// <summary>
        /// Коэффициент условий работы для гололедной нагрузки (ПУЭ 2.5.55)
        /// </summary>
        public double γ_d => 0.5;

        /// <summary>
        /// Коэффициенты надежности по материалу арматуры в нормальном режиме при наибольших нагрузках:
        /// натяжные (анкерные) зажимы - 2,5, крюки и штыри - 2,0; коэффициент условий работы 1 (ПУЭ 2.5.100, 2.5.101)
        /// </summary>
        public double γ_м_анк => 2.5;
        public double γ_м_крюк => 2.0;
        public double γ_d_арм => 1.0;

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Запись климатических условий в отчет
        /// </summary>
        public void WriteToPDF(OutPDF pdf)
        {
            pdf.WriteHeader("Климатические условия", 2);
            pdf.WriteLn($"Район по ветру: {WindRegion};\tW_[0] = {W0} Па;\tW_[г] = {Wг} Па (ПУЭ табл. 2.5.1, 2.5.43)");
            pdf.WriteLn($"Район по гололеду: {IceRegion};\tb_[э] = {Bэ * 1000} мм (ПУЭ табл. 2.5.3)");
            pdf.WriteLn($"t_[min] = {tmin} °C;\tt_[max] = {tmax} °C;\tt_[сг] = {tсг} °C;\tt_[г] = {tг} °C;\tt_[w0] = {tw0} °C (ПУЭ 2.5.51)");
            pdf.WriteLn($"Тип местности: {(typeOfTerrain == TypeOfTerrain.Populated ? "населенная" : "ненаселенная")};\tпо ветру: {typeOfTerrainByWind};\tk_[w] = {k_w} (ПУЭ 2.5.44, табл. 2.5.2)");
            pdf.WriteLn($"γ_[pw] = {γ_pw};\tγ_[pг] = {γ_pг};\tγ_[fw] = {γ_fw};\tγ_[fг] = {γ_fг};\tγ_[d] = {γ_d};\tk_[i] = {k_i};\tk_[d] = {k_d};\tρ = {ρ} кг/м^[3];\tg = {g} м/с^[2]");
        }
    }
}
