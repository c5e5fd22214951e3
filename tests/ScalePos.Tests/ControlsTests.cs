using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using DRADEVO.Controls;
using Xunit;

namespace ScalePos.Tests.Controls
{
    public class ControlsFieldNavigatorTests
    {
        private static FieldNavigator Navigator()
        {
            FieldNavigator navigator = new FieldNavigator();
            navigator.AddField("PanelCodigo", "tBoxCodigo", TypeControl.TextBox);
            navigator.AddField("PanelBorrar", "btBorrar", TypeControl.Button);
            navigator.AddField("PanelPrecio", "tBoxPrecio", TypeControl.TextBox);
            return navigator;
        }

        [Fact]
        public void EnterGoesToTheNextEditableFieldThenToTheNextRecord()
        {
            FieldNavigator navigator = Navigator();

            FieldNavigationAction action = navigator.GetActionFromKey(null, "tBoxCodigo", Key.Return, false);
            Assert.Equal(FieldNavigationAction.TypeAction.EditField, action.Action);
            Assert.Equal("tBoxPrecio", action.Field);

            action = navigator.GetActionFromKey(null, "tBoxPrecio", Key.Return, false);
            Assert.Equal(FieldNavigationAction.TypeAction.EditNextRegister, action.Action);
            Assert.Equal("tBoxCodigo", action.Field);
        }

        [Theory]
        [InlineData(true, false, FieldNavigationAction.TypeAction.EditLastRegister, "tBoxCodigo", true)]
        [InlineData(true, true, FieldNavigationAction.TypeAction.ConfirmEdition, "tBoxPrecio", true)]
        [InlineData(false, false, FieldNavigationAction.TypeAction.ConfirmEdition, "tBoxPrecio", false)]
        public void EnterOnTheLastRecordAsksForANewOne(bool canCreate, bool cancel, FieldNavigationAction.TypeAction expected, string field, bool asked)
        {
            FieldNavigator navigator = Navigator();
            navigator.CanCreateNewRecord = canCreate;
            bool pedido = false;
            navigator.OnNewRecord += (sender, e) => { pedido = true; e.Cancel = cancel; };

            FieldNavigationAction action = navigator.GetActionFromKey(null, "tBoxPrecio", Key.Return, true);

            Assert.Equal(expected, action.Action);
            Assert.Equal(field, action.Field);
            Assert.Equal(asked, pedido);
        }

        [Theory]
        [InlineData(Key.Up, false, FieldNavigationAction.TypeAction.EditPreviousRegister)]
        [InlineData(Key.Down, false, FieldNavigationAction.TypeAction.EditNextRegister)]
        [InlineData(Key.Down, true, FieldNavigationAction.TypeAction.ConfirmEdition)]
        [InlineData(Key.Left, false, FieldNavigationAction.TypeAction.None)]
        public void ArrowsChangeRecordInTheSameField(Key key, bool isLastItem, FieldNavigationAction.TypeAction expected)
        {
            FieldNavigationAction action = Navigator().GetActionFromKey(null, "tBoxPrecio", key, isLastItem);

            Assert.Equal(expected, action.Action);
            if (expected != FieldNavigationAction.TypeAction.None)
                Assert.Equal("tBoxPrecio", action.Field);
        }

        [Fact]
        public void ButtonClickAndFinishedEditReachTheScreen()
        {
            FieldNavigator navigator = Navigator();
            FieldClickedEventArgs click = null;
            FieldEditionFinishedEventArgs edicion = null;
            navigator.OnButtonClick += (sender, e) => click = e;
            navigator.OnEditionFinished += (sender, e) => edicion = e;
            object linea = new object();

            navigator.NotificarButtonClicked("btBorrar", linea);
            navigator.NotificarEdicionFinalizada(linea, "tBoxPrecio");

            Assert.Equal(TypeControl.Button, click.TypeControl);
            Assert.Same(linea, click.Item);
            Assert.Equal("tBoxPrecio", edicion.FieldName);
            Assert.Equal("tBoxCodigo", navigator.GetFirstEditableField());
        }
    }

    public class ControlsHelperKeyTests
    {
        [Theory]
        [InlineData(Key.D7, true, "7")]
        [InlineData(Key.NumPad3, true, "3")]
        [InlineData(Key.OemMinus, true, "-")]
        [InlineData(Key.Add, true, "+")]
        [InlineData(Key.A, true, null)]
        [InlineData(Key.C, false, "c")]
        [InlineData(Key.Escape, false, null)]
        public void KeysWriteTheirTextAndLettersOnlyOutsideNumbers(Key key, bool soloNumerico, string texto)
        {
            Assert.Equal(texto, HelperKey.GetTextoFromKey(key, soloNumerico));
        }

        [Fact]
        public void TheKeypadSeparatorWritesTheCultureSeparator()
        {
            System.Globalization.CultureInfo anterior = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
                Assert.Equal(",", HelperKey.GetTextoFromKey(Key.Decimal, true));
                Assert.True(HelperKey.IsTeclaSeparadorNumerico(Key.Decimal));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = anterior;
            }
        }

        [Fact]
        public void ClearDeletesAndArrowsNavigate()
        {
            Assert.True(HelperKey.IsTeclaBorrado(Key.Clear));
            Assert.True(HelperKey.IsTeclaBorrado(Key.Back));
            Assert.False(HelperKey.IsTeclaBorrado(Key.Return));
            Assert.True(HelperKey.IsTeclaNavegacion(Key.Return));
            Assert.False(HelperKey.IsTeclaNavegacion(Key.Tab));
        }
    }

    public class ControlsGestureControlTests
    {
        [Fact]
        public void ATapIsNoGestureAndOnlyStopsTheScroll()
        {
            GestureControl gesture = new GestureControl();
            List<GestureCapturedEventArgs> eventos = new List<GestureCapturedEventArgs>();
            gesture.OnGestureCaptured += (sender, e) => eventos.Add(e);

            gesture.MouseDown(new Point(100, 100));
            Assert.False(gesture.MouseMove(new Point(103, 104)));
            Assert.False(gesture.MouseUp(new Point(103, 104)));

            Assert.Single(eventos);
            Assert.Equal(GestureControl.GestureType.Stop, eventos[0].GestureType);
        }

        [Fact]
        public void ADragMovesAndAQuickReleaseFlicksFasterEachTime()
        {
            GestureControl gesture = new GestureControl();
            List<GestureCapturedEventArgs> eventos = new List<GestureCapturedEventArgs>();
            gesture.OnGestureCaptured += (sender, e) => eventos.Add(e);

            gesture.MouseDown(new Point(0, 0));
            Assert.True(gesture.MouseMove(new Point(0, 30)));
            Assert.True(gesture.MouseUp(new Point(0, 80)));

            Assert.Equal(GestureControl.GestureType.Move, eventos[1].GestureType);
            Assert.Equal(30, eventos[1].IncrementoY);
            Assert.Equal(0, eventos[1].Velocidad);
            Assert.Equal(50, eventos[2].IncrementoY);
            Assert.Equal(1, eventos[2].Velocidad);

            gesture.MouseDown(new Point(0, 0));
            gesture.MouseMove(new Point(0, -30));
            gesture.MouseUp(new Point(0, -80));
            Assert.Equal(2, eventos[eventos.Count - 1].Velocidad);

            gesture.ResetearContadorVelocidad();
            gesture.MouseDown(new Point(0, 0));
            gesture.MouseMove(new Point(0, -30));
            gesture.MouseUp(new Point(0, -80));
            Assert.Equal(1, eventos[eventos.Count - 1].Velocidad);
        }
    }
}
