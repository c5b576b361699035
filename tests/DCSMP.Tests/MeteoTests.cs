/*
 * Checks wind layers written as direction/speed@altitude, the head and cross wind components taken
 * from them, which layer applies at a given altitude, and pressure altitude from QNH.
 */
using System;
using System.Linq;
using DCSMP.DB.Units;
using DCSMP.Model;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class MeteoTests
    {
        private static Altitude Ft(double ft) => new Altitude(ft, LengthUnit.ft);

        [Fact]
        public void ParsesAndSortsLayersAddingCalmSurface()
        {
            // Layers may come in any order, comma separated; a calm layer at 0 ft is added because
            // none was given.
            WindLayer[] layers = WindLayer.ParseMultiple("270/15@2000, 090/5@1000");

            Assert.Equal(new double[] { 0, 1000, 2000 }, layers.Select(l => l.Altitude.getInUnit(LengthUnit.ft)));
            Assert.Equal(0, layers[0].Speed.getInUnit(SpeedUnit.kts));
            Assert.Equal(270, layers[2].Direction);
            // A layer without the slash form is rejected with a plain Exception.
            Assert.Throws<Exception>(() => new Meteo().WindLayers = "270-15@2000");
        }

        [Fact]
        public void HeadAndCrossWind()
        {
            Meteo meteo = new Meteo();
            meteo.WindLayers = "270/20@0";

            Assert.Equal(20, meteo.GetHeadWind(270, Ft(0)).getInUnit(SpeedUnit.kts), 6);
            // Wind from 270 at 20 kt is all head wind on heading 270; on heading 360 it is 20 kt
            // from the left, which comes out negative.
            Assert.Equal(-20, meteo.GetCrossWind(360, Ft(0)).getInUnit(SpeedUnit.kts), 6);

            ExampleLeg leg = new ExampleLeg();
            leg.Meteo = meteo;
            leg.Heading = 360;
            leg.DestAltitude = Ft(0);
            Assert.Equal(-20, leg.CrossWind.getInUnit(SpeedUnit.kts), 6);
            Assert.Equal(0, leg.HeadWind.getInUnit(SpeedUnit.kts), 6);
        }

        [Fact]
        public void NearerLayerAppliesUpperOnTie()
        {
            Meteo meteo = new Meteo();
            // Space separation works too. At 900 ft the 0 ft layer is nearer, at 1000 ft both are
            // 1000 ft away and the upper one wins, and above the top layer that layer still
            // applies.
            meteo.WindLayers = "360/0@0 270/20@2000";

            Assert.Equal(0, meteo.GetHeadWind(270, Ft(900)).getInUnit(SpeedUnit.kts), 6);
            Assert.Equal(20, meteo.GetHeadWind(270, Ft(1000)).getInUnit(SpeedUnit.kts), 6);
            Assert.Equal(20, meteo.GetHeadWind(270, Ft(9000)).getInUnit(SpeedUnit.kts), 6);
        }

        [Fact]
        public void PressureAltitude()
        {
            Meteo meteo = new Meteo();

            Assert.Equal(0, meteo.GetPressAlt(Ft(0)).getInUnit(LengthUnit.ft), 6);
            meteo.QNH = new Pressure(30.42, PressureUnit.inHg);
            // The default QNH gives 0 ft; 30.42 inHg, 0.50 inHg above 29.92, lowers pressure
            // altitude by 500 ft.
            Assert.Equal(-500, meteo.GetPressAlt(Ft(0)).getInUnit(LengthUnit.ft), 6);
        }
    }
}
