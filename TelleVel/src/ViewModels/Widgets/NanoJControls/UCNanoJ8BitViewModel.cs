/*
 * Shows a 16-bit hexadecimal variable as eight tri-state inputs: bit n holds the level of input n,
 * and bit n+8 marks whether input n is in use. The constructor decodes the stored text into a
 * state for each input: 0 off, 1 on, 2 unused. Each button command advances its input's state,
 * updates the two matching bits in the working mask and writes the mask back as text through the
 * base Value property. The mask field, the int states and the displayed strings must stay in step,
 * and after construction only the click handlers change them.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using lanbenia.techbase.numeric;
using TelleVel.Models.NanoJ;
using TelleVel.Properties;
using System;

namespace TelleVel.ViewModels.Widgets.NanoJControls
{
    public class UCNanoJ8BitViewModel : UCNanoJBaseViewModel
    {
        /// <summary>
        /// Per-input states 0, 1 or 2, cycled by IncrementCounter; the Button strings show the same
        /// numbers.
        /// </summary>
        private int buttonValue0 = 0;
        private int buttonValue1 = 0;
        private int buttonValue2 = 0;
        private int buttonValue3 = 0;
        private int buttonValue4 = 0;
        private int buttonValue5 = 0;
        private int buttonValue6 = 0;
        private int buttonValue7 = 0;
        /// <summary>
        /// Working copy of the variable as a number. Every click edits this mask and then turns it
        /// back into text, so the bits of the other inputs are kept as they are.
        /// </summary>
        private ushort value;

        private string button0;
        private string button1;
        private string button2;
        private string button3;
        private string button4;
        private string button5;
        private string button6;
        private string button7;
        private NanoJVariable variable;
        

        public UCNanoJ8BitViewModel(NanoJVariable variableItem) : base(variableItem)
        {
            variable = variableItem;
            // Parsed as base 16; text that is not hexadecimal or does not fit in 16 bits makes
            // Convert throw.
            value = Convert.ToUInt16(variable.Value, 16);
            // When marker bit n+8 is clear, the input is state 2 whatever its level bit; otherwise
            // the state is the level bit. For hex 8301, inputs 0 and 1 are marked and get states 1
            // and 0. Inputs 2 to 6 are unmarked and get 2. Input 7 is marked with level 0 and gets
            // 0.
            buttonValue0 = ((value & (1 << 8)) >> 7) > 0 ? ((value & 0x1) >> 0) : 2;
            buttonValue1 = ((value & (1 << 9)) >> 8) > 0 ? ((value & 0x2) >> 1) : 2;
            buttonValue2 = ((value & (1 << 10)) >> 9) > 0 ? ((value & 0x4) >> 2) : 2;
            buttonValue3 = ((value & (1 << 11)) >> 10) > 0 ? ((value & 0x8) >> 3) : 2;
            buttonValue4 = ((value & (1 << 12)) >> 11) > 0 ? ((value & 0x10) >> 4) : 2;
            buttonValue5 = ((value & (1 << 13)) >> 12) > 0 ? ((value & 0x20) >> 5) : 2;
            buttonValue6 = ((value & (1 << 14)) >> 13) > 0 ? ((value & 0x40) >> 6) : 2;
            buttonValue7 = ((value & (1 << 15)) >> 14) > 0 ? ((value & 0x80) >> 7) : 2;

            // Setting the strings raises change notifications; the click handlers later compare
            // these strings, not the ints.
            Button0 = buttonValue0.ToString();
            Button1 = buttonValue1.ToString();
            Button2 = buttonValue2.ToString();
            Button3 = buttonValue3.ToString();
            Button4 = buttonValue4.ToString();
            Button5 = buttonValue5.ToString();
            Button6 = buttonValue6.ToString();
            Button7 = buttonValue7.ToString();
        }

        /// <summary>
        /// Each read creates a new command bound to that input's handler.
        /// </summary>
        public RelayCommand Button0Click { get => new RelayCommand(OnButton0Click); }
        public RelayCommand Button1Click { get => new RelayCommand(OnButton1Click); }
        public RelayCommand Button2Click { get => new RelayCommand(OnButton2Click); }
        public RelayCommand Button3Click { get => new RelayCommand(OnButton3Click); }
        public RelayCommand Button4Click { get => new RelayCommand(OnButton4Click); }
        public RelayCommand Button5Click { get => new RelayCommand(OnButton5Click); }
        public RelayCommand Button6Click { get => new RelayCommand(OnButton6Click); }
        public RelayCommand Button7Click { get => new RelayCommand(OnButton7Click); }

        public string Button0 
        { 
            get => button0;
            set
            {
                button0 = value;
                RaisePropertyChanged(nameof(Button0));
            }
        }

        public string Button1
        {
            get => button1;
            set
            {
                button1 = value;
                RaisePropertyChanged(nameof(Button1));
            }
        }

        public string Button2
        {
            get => button2;
            set
            {
                button2 = value;
                RaisePropertyChanged(nameof(Button2));
            }
        }

        public string Button3
        {
            get => button3;
            set
            {
                button3 = value;
                RaisePropertyChanged(nameof(Button3));
            }
        }

        public string Button4
        {
            get => button4;
            set
            {
                button4 = value;
                RaisePropertyChanged(nameof(Button4));
            }
        }

        public string Button5
        {
            get => button5;
            set
            {
                button5 = value;
                RaisePropertyChanged(nameof(Button5));
            }
        }

        public string Button6
        {
            get => button6;
            set
            {
                button6 = value;
                RaisePropertyChanged(nameof(Button6));
            }
        }

        public string Button7
        {
            get => button7;
            set
            {
                button7 = value;
                RaisePropertyChanged(nameof(Button7));
            }
        }

        /// <summary>
        /// Input 0 uses bits 0 and 8. From mask 0x0000, a first click (state 2 to 0) gives 0x0100
        /// and a second click (0 to 1) gives 0x0101.
        /// </summary>
        private void OnButton0Click()
        {
            buttonValue0 = IncrementCounter(buttonValue0);
            Button0 = buttonValue0.ToString();

            // State 2 clears both the level bit and the marker bit, which marks the input unused.
            if (Button0 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 0);
                value = BinaryConvertor.ClearBit(value, 8);
            }
            else
            {
                // States 0 and 1 write the level bit and always set the marker, so an input in use
                // keeps bit 8 set.
                value = (Button0 == "0") ? BinaryConvertor.ClearBit(value, 0) : BinaryConvertor.SetBit(value, 0);
                value = BinaryConvertor.SetBit(value, 8);
            }

            // The mask is rendered with the String_Format_X resource and left-padded with zeros to
            // four characters. It is then wrapped by the prepadded_hex_string resource and stored
            // through the base setter, which notifies only if the text changed.
            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 1 uses bits 1 and 9. Mask 0x0202 (state 1) becomes 0x0000 on the next click,
        /// because state 1 advances to 2.
        /// </summary>
        private void OnButton1Click()
        {
            buttonValue1 = IncrementCounter(buttonValue1);
            Button1 = buttonValue1.ToString();

            if (Button1 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 1);
                value = BinaryConvertor.ClearBit(value, 9);
            }
            else
            {
                value = (Button1 == "0") ? BinaryConvertor.ClearBit(value, 1) : BinaryConvertor.SetBit(value, 1);
                value = BinaryConvertor.SetBit(value, 9);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 2 uses bits 2 and 10. From 0x0000, going from state 2 to 0 gives 0x0400, then
        /// going from 0 to 1 gives 0x0404.
        /// </summary>
        private void OnButton2Click()
        {
            buttonValue2 = IncrementCounter(buttonValue2);
            Button2 = buttonValue2.ToString();

            if (Button2 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 2);
                value = BinaryConvertor.ClearBit(value, 10);
            }
            else
            {
                value = (Button2 == "0") ? BinaryConvertor.ClearBit(value, 2) : BinaryConvertor.SetBit(value, 2);
                value = BinaryConvertor.SetBit(value, 10);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 3 uses bits 3 and 11 and leaves the other inputs' bits alone, so 0x0101 with input
        /// 3 going from 2 to 0 becomes 0x0901.
        /// </summary>
        private void OnButton3Click()
        {
            buttonValue3 = IncrementCounter(buttonValue3);
            Button3 = buttonValue3.ToString();

            if (Button3 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 3);
                value = BinaryConvertor.ClearBit(value, 11); 
            }
            else
            {
                value = (Button3 == "0") ? BinaryConvertor.ClearBit(value, 3) : BinaryConvertor.SetBit(value, 3);
                value = BinaryConvertor.SetBit(value, 11);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 4 uses bits 4 and 12. Mask 0x1000 (state 0) becomes 0x1010 on the next click.
        /// </summary>
        private void OnButton4Click()
        {
            buttonValue4 = IncrementCounter(buttonValue4);
            Button4 = buttonValue4.ToString();

            if (Button4 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 4);
                value = BinaryConvertor.ClearBit(value, 12);
            }
            else
            {
                value = (Button4 == "0") ? BinaryConvertor.ClearBit(value, 4) : BinaryConvertor.SetBit(value, 4);
                value = BinaryConvertor.SetBit(value, 12);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 5 uses bits 5 and 13. Mask 0x2020 (state 1) becomes 0x0000 as the state advances
        /// to 2.
        /// </summary>
        private void OnButton5Click()
        {
            buttonValue5 = IncrementCounter(buttonValue5);
            Button5 = buttonValue5.ToString();

            if (Button5 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 5);
                value = BinaryConvertor.ClearBit(value, 13);
            }
            else
            {
                value = (Button5 == "0") ? BinaryConvertor.ClearBit(value, 5) : BinaryConvertor.SetBit(value, 5);
                value = BinaryConvertor.SetBit(value, 13);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 6 uses bits 6 and 14. From 0x0000, the first click gives 0x4000.
        /// </summary>
        private void OnButton6Click()
        {
            buttonValue6 = IncrementCounter(buttonValue6);
            Button6 = buttonValue6.ToString();

            if (Button6 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 6);
                value = BinaryConvertor.ClearBit(value, 14);
            }
            else
            {
                value = (Button6 == "0") ? BinaryConvertor.ClearBit(value, 6) : BinaryConvertor.SetBit(value, 6);
                value = BinaryConvertor.SetBit(value, 14);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Input 7 uses bits 7 and 15, the top of the 16-bit mask. State 1 is 0x8080, and the mask
        /// text stays four digits long.
        /// </summary>
        private void OnButton7Click()
        {
            buttonValue7 = IncrementCounter(buttonValue7);
            Button7 = buttonValue7.ToString();

            if (Button7 == "2")
            {
                value = BinaryConvertor.ClearBit(value, 7);
                value = BinaryConvertor.ClearBit(value, 15);
            }
            else
            {
                value = (Button7 == "0") ? BinaryConvertor.ClearBit(value, 7) : BinaryConvertor.SetBit(value, 7);
                value = BinaryConvertor.SetBit(value, 15);
            }

            Value = string.Format($"{Resources.prepadded_hex_string__0x_0_}", value.ToString(Resources.String_Format_X).PadLeft(4, '0'));
        }

        /// <summary>
        /// Advances a state from 0 to 1 to 2 and back to 0, so a button that starts unused (2) goes
        /// to off (0) on its first click.
        /// </summary>
        private int IncrementCounter(int counter) 
        {
            counter++;

            // if click is more than 2 use tri-state 
            if (counter > 2)
            {
                counter = 0;
            }

            return counter;
        }
    }
}
