/*
 * Lets the user type a numeric setting for the spectrum display and then applies it to the
 * analyzer object, its markers or the power marker. A setting is chosen for editing through
 * PropertyInEdit, for example by frequencyClick when a frequency label is clicked. addDigit and
 * removeDigit then grow or shrink the text in _valueInEdit, and each ends by calling
 * updatePropertyInEditState. applyValueInEdit either parses that text and writes it under the
 * display buffer's write lock, or, when the entry is not accepted, may show span warnings and only
 * reassigns PropertyInEdit. _editStart decides whether the next key replaces the shown value or
 * extends it, and getTrackingPositionFromMouse turns a mouse position into a point that can be
 * held inside the graph rectangle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing.Drawing2D;

namespace SpectrumAnalyzerControl
{
    public partial class SA_Display : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Appends one keypad character, a digit or ".", to the text under edit. The limit on
        /// decimal places depends on family and unit, and the limit on the length of a value
        /// without a point comes from INPUT_LENGTH for the current family.
        /// </summary>
        public void addDigit(string digit)
        {
            
            // A second decimal point is ignored once typing has begun; before that, a point goes
            // through the replacing branch below like any other key.
            if (digit == "." && _editStart && _valueInEdit.Split('.').Length > 1) return;

            // The first key after a setting is selected, or any key once the text has been
            // emptied, starts a fresh value instead of extending the one that was shown.
            if (!_editStart || _valueInEdit == "")
            {
                // Setting this first sends every later key through the extending branches below
                // until the text is emptied again.
                _editStart = true;
                if (_valueInEdit != "")
                {
                    // The shown value is parsed only to learn its sign, so a negative setting
                    // stays negative: "-30" followed by "5" becomes "-5". Parsing uses the
                    // invariant culture, so the text is expected to use "." as its separator.
                    double valueInEdit = float.Parse(_valueInEdit, CultureInfo.InvariantCulture);                    
                    _valueInEdit = (valueInEdit<0?"-":"") + digit;
                }
                else
                {
                    _valueInEdit = digit;
                }
            }
            else if(SA.Family == SpectrumFamily.Sub3.ToString())
            {
                // Sub3 allows two decimals in MHz and five in GHz.
                if (_valueInEdit.Contains("."))
                {
                    if (SA.Unit == FrequencyUnit.MHz)
                    {
                        // Example: "12.3" becomes "12.34" on "4", and a further "5" is dropped
                        // because two decimals are already present. In a unit other than MHz or
                        // GHz, nothing is appended once a point exists.
                        if (_valueInEdit.Split('.')[1].Length < 2)
                            _valueInEdit += digit;
                    }
                    else if(SA.Unit == FrequencyUnit.GHz)
                    {
                        if (_valueInEdit.Split('.')[1].Length < 5)
                            _valueInEdit += digit;
                    }
                }
                else if (_valueInEdit.ToString().Length < INPUT_LENGTH[SA.FamilyId])
                    _valueInEdit += digit;
            }
            else if (SA.Family == SpectrumFamily.V2.ToString())
            {
                // V2 allows one decimal in MHz and four in GHz, with the same length limit for a
                // value without a point.
                if (_valueInEdit.Contains("."))
                {
                    if (SA.Unit == FrequencyUnit.MHz)
                    {
                        if (_valueInEdit.Split('.')[1].Length < 1)
                            _valueInEdit += digit;
                    }
                    else if (SA.Unit == FrequencyUnit.GHz)
                    {
                        if (_valueInEdit.Split('.')[1].Length < 4)
                            _valueInEdit += digit;
                    }
                }
                else if (_valueInEdit.ToString().Length < INPUT_LENGTH[SA.FamilyId])
                    _valueInEdit += digit;
            }
            else if (SA.Unit == FrequencyUnit.GHz)
            {
                // Any other family allows three decimals in GHz.
                if (_valueInEdit.Contains("."))
                {
                    if (_valueInEdit.Split('.')[1].Length < 3)
                        _valueInEdit += digit;
                }
                else if (_valueInEdit.ToString().Length < INPUT_LENGTH[SA.FamilyId])
                    _valueInEdit += digit;
                
            }
            else if (!_valueInEdit.Contains(".") && digit != "." && _valueInEdit.ToString().Length < INPUT_LENGTH[SA.FamilyId])
            {
                // In every remaining case only whole numbers are accepted. A point is never
                // appended, and digits stop at the INPUT_LENGTH limit.
                _valueInEdit += digit;
            }
            // Runs after every key, including ignored ones, so the edit state is recomputed from
            // the current text each time.
            updatePropertyInEditState();
            
        }

        /// <summary>
        /// Deletes the last character of the text under edit. Backspace on "123" gives "12", then
        /// "1", then an empty string.
        /// </summary>
        public void removeDigit()
        {
            // Nothing is deleted when the property under edit has the enum value zero.
            if (_propertyInEdit == 0)
                return;

            // Property values from 1 up to the number of markers address Markers at value minus
            // one. A marker whose type is not FREQ has no typed frequency, so its text is left
            // alone.
            if ((int)_propertyInEdit >= 1 && (int)_propertyInEdit <= 1 + Markers.Count - 1 && Markers[(int)_propertyInEdit-1].Type!=Marker.FREQ)
                return;

            string currentValue = _valueInEdit.ToString();
            // Marking the edit as started means later digits extend the shortened text instead of
            // replacing it; once the text is empty, addDigit starts a new value anyway.
            _editStart = true;
            if (currentValue.Length > 1)
            {
                
                currentValue = currentValue.Substring(0, currentValue.Length - 1);
            }
            else
            {
                currentValue = "";
                
            }

            _valueInEdit = currentValue;
            updatePropertyInEditState();
        }

        /// <summary>
        /// Commits the typed text to the setting under edit. When the text is not accepted, it
        /// instead checks, for Span only, whether the typed span is below the smallest span the
        /// current resolution bandwidth allows. In that case it posts a TemporaryMessage made of
        /// the text and 2000.
        /// </summary>
        public void applyValueInEdit()
        {
            // Blank text, a shown value that was never typed into, or an edit state above 2 are
            // not applied; this branch only reselects the setting at its end.
            if (_valueInEdit.Trim().Length == 0 || !_editStart || _propertyInEditState>2)
            {
                if (_propertyInEdit == SAProperty.Span)
                {
                    // A minus sign anywhere in the span text produces the negative-span message
                    // and skips the bandwidth checks.
                    if(_valueInEdit.Trim().Contains("-"))
                        SA.TemporaryMessage = new object[] { "Span should not be negative", 2000 };
                    else
                    {
                        if(SA.ResolutionBandwidth == 10)
                    {
                        // Each check scales the typed number the same way. In GHz it is multiplied
                        // by the integer value of SA.Unit and compared with the limit times 1000.
                        // Otherwise the factor is 1 unless more than two characters follow the
                        // point, in which case the unit value is used. With no point, IndexOf
                        // returns -1 and the whole text counts, so "100" takes the unit factor
                        // while "0.4" in MHz stays 0.4 and falls below 0.5.
                        if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture )*(SA.Unit==FrequencyUnit.GHz?(int)SA.Unit: (_valueInEdit.Substring(_valueInEdit.IndexOf(".")+1).Length>2? (int)SA.Unit:(float)1))   < (0.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                        { SA.TemporaryMessage = new object[] { "Minimal span BW is 0.5 MHz", 2000 }; }

                    }
                    else if(SA.ResolutionBandwidth == 30)
                    {
                        // For RBW 30, 100 and 300 the checks are grouped by bands of the
                        // MinFrequency parameter. Checks that end in return stop at the first one
                        // that fails. Checks without return let later checks run and possibly post
                        // another message, so the order of these blocks decides which message the
                        // user sees.
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (0.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                            { SA.TemporaryMessage = new object[] { "Minimal span BW is 0.5 MHz", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                        }
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                        {
                            // This test compares with SA.MinimumSpan and uses a fixed factor of
                            // 1000000, not the unit value, when more than two characters follow
                            // the point. The inner test then decides whether a smaller RBW would
                            // make the span usable.
                            if ((float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1))) < SA.MinimumSpan )
                            {
                                // Example in MHz with span text "0.8": if 0.8 is below
                                // SA.MinimumSpan it is still above 0.5, so the user is told to set
                                // RBW to 10 kHz rather than that the span is too small.
                                if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) > (0.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                { SA.TemporaryMessage = new object[] { "Please set RBW to 10 kHz first ", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                            }
                        }
                        // In the MinFrequency band from 2000000 to 8000000, the floor at RBW 30 is
                        // 1.5. This message does not return, so control reaches the reselection at
                        // the end of the branch.
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000 )
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (1.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                { SA.TemporaryMessage = new object[] { "Minimal span BW is 1.5 MHz", 2000 }; 
                            }
                        }
                        
                     }
                    else if (SA.ResolutionBandwidth == 100)
                    {
                        // At RBW 100 this first block only posts a message and falls through. The
                        // following RBW 10 check can then post its own message when the span is
                        // also above 0.5 but below MinimumSpan.
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                        {
                            if ((float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1))) < SA.MinimumSpan )
                            {
                                if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) > (1.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                    { SA.TemporaryMessage = new object[] { "Please set RBW to 30 kHz or lower first", 2000 }; }
                            }
                        }
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1)) < SA.MinimumSpan )
                            {
                                if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) > (0.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                { SA.TemporaryMessage = new object[] { "Please set RBW to 10 kHz first ", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                            }
                        }
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (0.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                            { SA.TemporaryMessage = new object[] { "Minimal span BW is 0.5 MHz", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                        }
                        // Within the 2000000 to 8000000 band, the 1.5 floor is tested before the 5
                        // floor. In MHz with at most two decimals, a span of 1.0 gets the 1.5 MHz
                        // message and a span of 3 gets the RBW 30 advice.
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (1.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                            { SA.TemporaryMessage = new object[] { "Minimal span BW is 1.5 MHz", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                        }
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < ( 5 ) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                            { SA.TemporaryMessage = new object[] { "Please set RBW to 30 kHz or lower first", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                        }
                        // This band is chosen by both MinFrequency and MaxFrequency, while the
                        // other bands test only MinFrequency. At RBW 100, a span below 5 here gets
                        // a message without returning.
                        if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < 5 * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                            { SA.TemporaryMessage = new object[] { "Minimal span BW is 5 MHz", 2000 }; 
                            }
                        }
                        
                    }
                    else if (SA.ResolutionBandwidth == 300)
                     {
                         // RBW 300 runs the same two lower-band sequences as RBW 100 and adds a
                         // second check in the band chosen by MinFrequency and MaxFrequency.
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                        {
                            if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1)) < SA.MinimumSpan )
                            {
                                if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) > (1.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                { SA.TemporaryMessage = new object[] { "Please set RBW to 30 kHz or lower first", 2000 }; }
                            }
                        }
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1)) < SA.MinimumSpan )
                             {
                                 if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) > (0.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                 { SA.TemporaryMessage = new object[] { "Please set RBW to 10 kHz or lower first", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                             }
                         }
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 30000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 3000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (0.5) *(SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                             { SA.TemporaryMessage = new object[] { "Minimal span BW is 0.5 MHz", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                         }
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (1.5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                             { SA.TemporaryMessage = new object[] { "Minimal span BW is 1.5 MHz", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                         }
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 2000000 && Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) <= 8000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < ( 5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                             { SA.TemporaryMessage = new object[] { "Please set RBW to 30 kHz or lower first", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                         }
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < (5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                             { SA.TemporaryMessage = new object[] { "Minimal span BW is 5 MHz", 2000 }; PropertyInEdit = _propertyInEdit; return; }
                         }
                         // Runs only after the 5 floor check above has passed, so the span here is
                         // at least 5. The advice to lower RBW applies when it is still under
                         // SA.MinimumSpan.
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1)) < SA.MinimumSpan)
                             {
                                 if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) > (5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                 { SA.TemporaryMessage = new object[] { "Please set RBW to 10 kHz or lower first", 2000 }; }
                             }
                         }
                     }
                     else if (SA.ResolutionBandwidth == 1000)
                     {
                         // At RBW 1000 only the band chosen by MinFrequency and MaxFrequency is
                         // checked. A span below SA.MinimumSpan but above 5 gets RBW advice, and a
                         // span below 5 gets the 5 MHz floor message; neither returns.
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? 1000000 : 1)) < SA.MinimumSpan)
                             {
                                 if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (float)1) >(5) * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                                    { SA.TemporaryMessage = new object[] { "Please set RBW to 100 kHz or lower first", 2000 }; }
                             }
                         }
                         if (Convert.ToInt32(SA.parameters[SAParam.MinFrequency]) >= 24000000 && Convert.ToInt32(SA.parameters[SAParam.MaxFrequency]) <= 43000000)
                         {
                             if (float.Parse(_valueInEdit.ToString(), CultureInfo.InvariantCulture) * (SA.Unit == FrequencyUnit.GHz ? (int)SA.Unit : (_valueInEdit.Substring(_valueInEdit.IndexOf(".") + 1).Length > 2 ? (int)SA.Unit : (float)1)) < 5 * (SA.Unit == FrequencyUnit.GHz ? 1000 : 1))
                            { SA.TemporaryMessage = new object[] { "Minimal span BW is 5 MHz", 2000 }; }
                         }
                    }
                        
                        
                 }
                
                
                }
                // Reassigning the property under edit through its setter is the only action taken
                // for a rejected entry; _propertyInEditState is not reset in this branch.
                PropertyInEdit = _propertyInEdit;
                return;
            }

            // Parsed with the invariant culture, so "." is the decimal separator whatever the
            // system settings. Frequency cases multiply the result by the integer value of
            // SA.Unit, while level, offset, attenuation and gain cases only truncate it to int.
            float value = float.Parse(_valueInEdit, CultureInfo.InvariantCulture);
            

            // Every write below happens while _buffer.WriteLock is held, so it does not interleave
            // with other code that takes the same lock.
            lock(_buffer.WriteLock)
            {

                switch (_propertyInEdit)
            {
                case SAProperty.M1:
                case SAProperty.M2:
                case SAProperty.M3:
                case SAProperty.M4:
                case SAProperty.M5:
                case SAProperty.M6:
                case SAProperty.M7:
                case SAProperty.M8:
                case SAProperty.M9:
                case SAProperty.M10:
                    {
                        // M1 to M10 map to Markers at property value minus one, as in removeDigit;
                        // only frequency-type markers are moved.
                        SA_Marker marker = Markers[(int)_propertyInEdit - 1];
                        if (marker.Type == Marker.FREQ)
                        {

                            // The entry is scaled by the unit value and truncated to an integer,
                            // then rounded to three decimals in thousands and scaled back.
                            int markerFreq = (int)((int)SA.Unit * value);
                            markerFreq = (int)(Math.Round(markerFreq / 1000f, 3) * 1000);

                            if (_propertyInEdit != SAProperty.M1 && marker.Delta && marker.Parent.Type != Marker.None)
                            {
                                // For a delta marker other than M1 whose parent has a type, the
                                // entry is an offset from the parent's position. A parent at
                                // 1000000 and an offset of -20000 place the marker at 980000
                                // before clamping.
                                markerFreq = (int)(marker.Parent.LocationOnSpectrum.X + markerFreq);
                            }

                            // The result is clamped into the current start-stop range, so the
                            // marker lands inside the shown spectrum.
                            if (markerFreq > SA.EndFrequency)
                                markerFreq = (int)SA.EndFrequency;
                            else if (markerFreq < SA.StartFrequency)
                                markerFreq = (int)SA.StartFrequency;

                            // marker.set is given the buffer's points and the frequency step along
                            // with the new position.
                            marker.set(Marker.FREQ, markerFreq, _buffer.Points, (int)SA.FrequencyStep);
                        }
                        break;

                    }
                case SAProperty.Center:
                    {
                        // setAxisUnits runs after the centre changes; the other frequency cases do
                        // not call it.
                        SA.CenterFrequency = ((int)SA.Unit * value);

                        setAxisUnits();
                        break;
                    }
                case SAProperty.PMBW:
                    {
                        float powerMarkerNewBw = (int)SA.Unit * value;
                        powerMarkerNewBw = (int)(Math.Round(powerMarkerNewBw / 1000f, 3) * 1000);
                        // The new power-marker bandwidth is applied only while _powerMarkerMode is
                        // 0; in other modes the typed value is discarded.
                        if (_powerMarkerMode == 0)
                        {
                            // The rules apply in order. A value above 1000 and under both 17000000
                            // and the span is taken as is. A value above 17000000 but under the
                            // span becomes 17000000. A value under 2000 is kept for Sub3 and V2
                            // and raised to 2000 for other families. A value above the span
                            // becomes the span. With a span of 20000000, an entry of 25000000
                            // becomes 17000000, and 500 on another family becomes 2000.
                            if (powerMarkerNewBw <= SA.Span
                                && powerMarkerNewBw < 17000000 && powerMarkerNewBw > 1000)
                                _powerMarkerBw = (int)powerMarkerNewBw;
                            else if (powerMarkerNewBw > 17000000 && powerMarkerNewBw < SA.Span)
                                _powerMarkerBw = 17000000;
                            else if (powerMarkerNewBw < 2000)
                            {
                                if ((SA.Family == SpectrumFamily.Sub3.ToString() ||SA.Family == SpectrumFamily.V2.ToString() ) )
                                    _powerMarkerBw = (int)powerMarkerNewBw;
                                else
                                    _powerMarkerBw = (int)2000;
                            }
                            else if (powerMarkerNewBw > SA.Span)
                                _powerMarkerBw = (int)SA.Span;
                            // After a width change, the power marker's centre is adjusted and
                            // _powerMarkerFreqChanged is set.
                            adjustPmMarkerCenter();
                            _powerMarkerFreqChanged = true;
                        }
                        break;
                    }
                case SAProperty.PMFreq:
                    {

                        int powerMarkerNewFreq = (int)((int)SA.Unit * value);
                        powerMarkerNewFreq = (int)(Math.Round(powerMarkerNewFreq / 1000f, 3) * 1000);

                        // The power-marker frequency is kept at least 1000 inside each edge of the
                        // start-stop range. With start 1000000 and stop 2000000, an entry of
                        // 1999500 becomes 1999000.
                        if (powerMarkerNewFreq > SA.EndFrequency - 1000)
                            powerMarkerNewFreq = (int)SA.EndFrequency - 1000;
                        else if (powerMarkerNewFreq < SA.StartFrequency + 1000)
                            powerMarkerNewFreq = (int)SA.StartFrequency + 1000;
                        _powerMarkerFreq = powerMarkerNewFreq;
                        if (_powerMarkerMode == 0)
                        {
                            // The stored frequency is updated in every mode, but the centre is
                            // adjusted only in mode 0.
                            adjustPmMarkerCenter();
                        }
                        break;
                       

                    }
                case SAProperty.Span:
                    {
                        // SA.Span is read back below, so the automatic choices follow the span as
                        // the property holds it after assignment.
                        SA.Span = ((int)SA.Unit * value);
                        if (_AUTORBWEnabled)
                        {
                            // Auto RBW for Sub3 steps at spans of 30000, 10000 and 3000 to 300,
                            // 100 and 30, and uses 10 below that, so a span of 15000 gives 100.
                            // Families other than Sub3 and V2 keep their RBW.
                            if(SA.Family == SpectrumFamily.Sub3.ToString() )
                            {
                                if (SA.Span >= 30000)
                                    SA.ResolutionBandwidth = 300;
                                else if (SA.Span >= 10000)
                                    SA.ResolutionBandwidth =100;
                                else if (SA.Span >= 3000)
                                    SA.ResolutionBandwidth = 30;
                                else
                                    SA.ResolutionBandwidth = 10;
                            }
                            else if (SA.Family == SpectrumFamily.V2.ToString() )
                        {
                                // V2 steps at spans of 100000 and 30000 to 1000 and 300, and uses
                                // 100 below that.
                                if (SA.Span >= 100000)
                                    SA.ResolutionBandwidth = 1000;
                                else if (SA.Span >= 30000)
                                    SA.ResolutionBandwidth = 300;

                                else
                                    SA.ResolutionBandwidth = 100;
                            }

                        }
                        // Auto VBW runs after auto RBW, so it uses the bandwidth just chosen. Sub3
                        // takes a tenth of 300, 100 or 30 and uses 1 otherwise, so the span of
                        // 15000 above ends with VBW 10.
                        if (_AUTOVBWEnabled)
                        {
                            if (SA.Family == SpectrumFamily.Sub3.ToString() )
                            {
                                if (SA.ResolutionBandwidth == 300)
                                    SA.VideoBandwidth = 30;
                                else if (SA.ResolutionBandwidth == 100)
                                    SA.VideoBandwidth = 10;
                                else if (SA.ResolutionBandwidth == 30)
                                    SA.VideoBandwidth = 3;
                                else
                                    SA.VideoBandwidth = 1;
                            }
                            else if (SA.Family == SpectrumFamily.V2.ToString() )
                        {
                                // V2 maps RBW 1000 to 10, 300 to 3, and anything else to 1.
                                if (SA.ResolutionBandwidth == 1000)
                                    SA.VideoBandwidth = 10;
                                else if (SA.ResolutionBandwidth == 300)
                                    SA.VideoBandwidth = 3;
                                else
                                    SA.VideoBandwidth = 1;
                            }
                        }
                        break;
                    }
                case SAProperty.Start:
                    {
                        // Start and stop are scaled by the unit value like the other frequencies.
                        SA.StartFrequency = ((int)SA.Unit * value);
                        break;
                    }
                case SAProperty.Stop:
                    {
                        SA.EndFrequency =((int)SA.Unit * value);
                        break;
                    }
                case SAProperty.RefOffset:
                    {
                        // Offset, levels, attenuation and gain are not scaled. The cast truncates
                        // toward zero, so -10.7 becomes -10.
                        SA.RefOffset =(int) value;
                        break;
                    }
                case SAProperty.MaxLevel:
                    {
                        SA.MaximumPower =(int) value;
                        break;
                    }
                case SAProperty.MinLevel:
                    {
                        SA.MinimumPower =(int) value;
                        break;
                    }
                case SAProperty.RefLineFreq:
                    {
                        // Each reference-line case changes one coordinate through setMask and
                        // passes the other coordinate from RefLine as it stands, so frequency and
                        // level can be edited separately. With no reference line, nothing happens.
                        if (SA.RefLine != null)
                        SA.setMask((int)((int)SA.Unit*value),SA.RefLine.LocationOnSpectrum.Y );
                        break;
                    }
                case SAProperty.RefLineLevel:
                    {
                        if (SA.RefLine != null)
                        SA.setMask(SA.RefLine.LocationOnSpectrum.X, (int)value);
                        break;
                    }
                case SAProperty.Attenuation:
                    {
                        SA.Attenuation =(int) value;
                        break;
                    }
                case SAProperty.Gain:
                    {
                        SA.Gain =(int) value;
                        break;
                    }
                default:
                    break;
                        }
                    
                }
            
            // On success the setting is reselected and the edit state is reset to 0.
            PropertyInEdit = _propertyInEdit;
            _propertyInEditState = 0;
        }

        /// <summary>
        /// Handles a mouse release on the display. If the press and the release both fell inside
        /// one of the frequency labels, that setting is selected for editing. Otherwise, for an
        /// imported recording with coordinates, a click on the GPS area opens a map query.
        /// </summary>
        private void frequencyClick(Point mouseUpPos)
        {
            Rectangle specRectangle = _buffer.SpectrumArea;

            // The label hit areas are laid out from the spectrum rectangle. Start, centre and stop
            // sit 12 pixels below the graph at its left, middle and right, and span sits 57 pixels
            // above the middle. Each area is 15 pixels taller than the label height field.
            Rectangle[] freqInfoRectangles = { 
                                //start
                                new Rectangle(specRectangle.X, 
                                                    (specRectangle.Y + specRectangle.Height + 12),  //12 for grid measurment offset
                                                    _freqInfoRectWidth, _freqInfoRectHeight+15),
                                //center
                                new Rectangle((specRectangle.X + specRectangle.Width / 2)  - _freqInfoRectWidth / 2, 
                                                    (specRectangle.Y + specRectangle.Height + 12),  //12 for grid measurment offset
                                                    _freqInfoRectWidth, _freqInfoRectHeight+15),
                                //stop
                                new Rectangle(specRectangle.X + specRectangle.Width - _freqInfoRectWidth, 
                                                    (specRectangle.Y + specRectangle.Height+12), 
                                                    _freqInfoRectWidth, _freqInfoRectHeight+15),
                                //span 
                                new Rectangle(specRectangle.X + specRectangle.Width / 2 - _freqInfoRectWidth / 2, 
                                                    specRectangle.Y-57,
                                                    _freqInfoRectWidth, _freqInfoRectHeight+15)
                            };

            // This array must stay in the same order as the rectangles, because the loop pairs
            // them by index.
            SAProperty[] freqTypes =  { SAProperty.Start, SAProperty.Center , SAProperty.Stop, SAProperty.Span};

            for (int index = 0; index < freqInfoRectangles.Length; index++)
            {
                // Requiring both press and release inside the same rectangle means a drag that
                // leaves the label does not select it; the first matching rectangle wins.
                if (freqInfoRectangles[index].Contains(_mouseDownPos) && freqInfoRectangles[index].Contains(mouseUpPos))
                {
                    PropertyInEdit = freqTypes[index];
                    // Listeners are notified through FREQ_CLICK_EVENT only after the setting has
                    // been selected.
                    NotifyPropertyChanged(SA_Display.FREQ_CLICK_EVENT);
                    return;
                }
            }

            // The GPS area is active only in imported mode, with an active import whose latitude
            // and longitude are both numbers rather than NaN.
            if (SA.ImportedMode && SA.ActiveImport != null && !double.IsNaN(SA.ActiveImport.Longitude) && !double.IsNaN(SA.ActiveImport.Latitude))
            {
                int gpsWidth = 65;
                // The GPS box is centred in the space right of the middle. With X 0, width 800 and
                // label width 100, offsetX starts at 480 and moves by (800-480-10-100-60)/2 = 75
                // to 555.
                int offsetX = specRectangle.X + specRectangle.Width / 2+80;
                offsetX = offsetX + (specRectangle.X + specRectangle.Width - offsetX - 10 - _freqInfoRectWidth - 60) / 2;
                Rectangle gpsRect = new Rectangle(offsetX, specRectangle.Y-42, gpsWidth, 29);
                if (gpsRect.Contains(_mouseDownPos) && gpsRect.Contains(mouseUpPos))
                {
                    try
                    {
                        // Coordinates are formatted with the invariant culture, so the query uses
                        // "." separators. Any failure to start the handler is caught and ignored,
                        // and the click then does nothing visible.
                        System.Diagnostics.Process.Start("http://maps.google.com/maps?q=" + SA.ActiveImport.Latitude.ToString(CultureInfo.InvariantCulture) + "," + SA.ActiveImport.Longitude.ToString(CultureInfo.InvariantCulture));
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns the mouse position as a PointF. When limitToGraphArea is set it is clamped to
        /// the given rectangle; otherwise it is returned unchanged.
        /// </summary>
        private PointF getTrackingPositionFromMouse(int mouseX, int mouseY, bool limitToGraphArea,Rectangle _specRect)
        {
            Rectangle specRect = this.ClientRectangle;

            PointF trackingPoint = new PointF(mouseX, mouseY);

            if (limitToGraphArea)
            {
                // Clamping includes the right and bottom edges at X + Width and Y + Height. With a
                // rectangle at (50, 20) sized 700 by 400, a mouse at (-5, 300) gives (50, 300) and
                // one at (900, 500) gives (750, 420).
                if (trackingPoint.X < _specRect.X)
                {
                    trackingPoint.X = _specRect.X;
                }
                else if (trackingPoint.X > _specRect.X + _specRect.Width)
                {
                    trackingPoint.X = _specRect.X + _specRect.Width;
                }

                if (trackingPoint.Y < _specRect.Y)
                {
                    trackingPoint.Y = _specRect.Y;
                }
                else if (trackingPoint.Y > _specRect.Y + _specRect.Height)
                {
                    trackingPoint.Y = _specRect.Y + _specRect.Height;
                }
            }

            return trackingPoint;
   
        }


    }
}
