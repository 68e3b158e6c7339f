/*
 * Arranges WinForms buttons on a page/row/column grid according to layout rows read through
 * clsConfig. Callers first register each button with AddBtn, which stores it under a code and
 * records its current Location as the position of a grid slot. SetButtonLayout later looks up
 * which code belongs in each slot, moves that button there, and fills slots with no registered
 * button by copying a sample control. It also applies the configured font and fore color. The form
 * and business types choose which config rows apply. Font and color stay unset until
 * SetButtonLayout reaches the config rows.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ZENMETOR.Util;

namespace POPsAPI.Common
{
    public class BtnLayoutController
    {
        /// <summary>
        /// Indexed [page, row, column]. A slot still equal to Point.Empty has no recorded position
        /// and is skipped during layout.
        /// </summary>
        Point[,,] btnLocations;
        
        Font font;
        Color color;

        int m_intXLength;
        int m_intYLength;
        int m_intZLength;
        string m_strBusiType = string.Empty;
        string m_strFormType = string.Empty;

        /// <summary>
        /// Maps a button code to its control. AddBtn rejects duplicate codes.
        /// </summary>
        Hashtable htBtns = new Hashtable();

        public BtnLayoutController(int _intXLength, int _intYLength, string _strFormType, string _strBusiType)
        {
            this.m_intXLength = _intXLength;
            this.m_intYLength = _intYLength;
            this.m_intZLength = 1;
            this.m_strFormType = _strFormType;
            this.m_strBusiType = _strBusiType;
            // Single-page grid, so every slot lives on page 0.
            btnLocations = new Point[1, _intYLength, _intXLength];
        }

        public BtnLayoutController(int _intXLength, int _intYLength, int _intZLength, string _strFormType, string _strBusiType)
        {
            htBtns.Clear();
            this.m_intXLength = _intXLength;
            this.m_intYLength = _intYLength;
            this.m_intZLength = _intZLength;
            this.m_strFormType = _strFormType;
            this.m_strBusiType = _strBusiType;
            btnLocations = new Point[_intZLength, _intYLength, _intXLength];
        }

        public void SetFormType(string _strFormType)
        {
            m_strFormType = _strFormType;
        }

        public void SetBusiType(string _strBusiType)
        {
            this.m_strBusiType = _strBusiType;
        }

        public void AddBtn(string _strBas_Btn, object _btn, int _intXOrgPosition, int _intYOrgPosition)
        {
            // A duplicate code, or a column or row at or beyond the grid size, throws before
            // anything is stored.
            if (this.htBtns.ContainsKey(_strBas_Btn) || _intXOrgPosition >= m_intXLength || _intYOrgPosition >= m_intYLength || 0 >= m_intZLength)
                throw new System.Exception("POS Program Exception");

            this.htBtns.Add(_strBas_Btn, _btn);
            // The button's current design-time location becomes the slot position on page 0.
            this.btnLocations[0, _intYOrgPosition, _intXOrgPosition] = ((Control)_btn).Location;
        }

        public void AddBtn(string _strBas_Btn, object _btn, int _intXOrgPosition, int _intYOrgPosition,int _intZOrgPosition)
        {
            if (this.htBtns.ContainsKey(_strBas_Btn) || _intXOrgPosition >= m_intXLength || _intYOrgPosition >= m_intYLength || 0 >= m_intZLength)
                throw new System.Exception("POS Program Exception");

            this.htBtns.Add(_strBas_Btn, _btn);
            // Same checks as the single-page overload, but the slot is recorded on the given page.
            this.btnLocations[_intZOrgPosition, _intYOrgPosition, _intXOrgPosition] = ((Control)_btn).Location;
        }

        public void SetButtonEnable(object _btn, string _UniqueCode)
        {
            var q = clsConfig.GetBtnLayoutInfo(this.m_strFormType, this.m_strBusiType, _UniqueCode, "1");

            // With no matching config row, Enabled is left as it was.
            if (q.Length == 0)
            {
                return;
            }

            // An ENABLECHK of "1" disables the button, and any other value enables it.
            if (q[0]["ENABLECHK"].ToString() == "1")
            {
                ((Control)_btn).Enabled = false;
            }
            else
            {
                ((Control)_btn).Enabled = true;
            }
        }

        public void SetButtonLayout(object _container, bool _bApplyFont, bool _bApplyForeColor, object _defaultSampleControl)
        {
            // Runs the single-page layout once for each page, from 0 to the page count minus one.
            for (int i = 0; i < this.m_intZLength; i++)
            {
                SetButtonLayout(_container, _bApplyFont, _bApplyForeColor, _defaultSampleControl, i);
            }
        }

        public void SetButtonLayout(object _container, bool _bApplyFont, bool _bApplyForeColor, object _defaultSampleControl, int _intpage)
        {
            // Without a form-level row nothing changes, and font and color keep their previous
            // values.
            if (clsConfig.GetBtnLayoutInfo(this.m_strFormType, "0").Length == 0)
            {
                return;
            }

            var q = clsConfig.GetBtnLayoutInfo(this.m_strFormType, "0");
            // The font family is upper-cased and the style is always bold.
            this.font = new Font(q[0]["FONTKIND"].ToString().ToUpper(), (float)clsUtil.str2float(q[0]["FONTSIZE"]), FontStyle.Bold);
            // FONTCOLOR is read as six hex digits RRGGBB with full alpha. For example, "FF8000"
            // becomes (255, 255, 128, 0). A shorter string makes Substring throw.
            this.color = Color.FromArgb(255, Convert.ToInt32(q[0]["FONTCOLOR"].ToString().Substring(0, 2), 16), Convert.ToInt32(q[0]["FONTCOLOR"].ToString().Substring(2, 2), 16), Convert.ToInt32(q[0]["FONTCOLOR"].ToString().Substring(4, 2), 16));
            // With an empty POS_ID, font and color are applied to every registered button, nothing
            // is moved, and the method returns.
            if (string.IsNullOrEmpty(q[0]["POS_ID"].ToString()))
            {
                if (_bApplyFont)
                {
                    foreach (object btn in this.htBtns.Values)
                    {
                        ((Control)btn).Font = font;
                    }
                }
                if (_bApplyForeColor)
                {
                    foreach (object btn in this.htBtns.Values)
                    {
                        ((Control)btn).ForeColor = color;
                    }
                }
                return;
            }

            if (clsConfig.GetBtnLayoutInfo(this.m_strFormType, this.m_strBusiType, "0").Length == 0)
            {
                return;
            }

            // Walks every row and column of the given page. Each slot's assignment is looked up by
            // POS id, form type, business type, column, row and page.
            for (int y = 0; y < this.btnLocations.GetLength(1); y++)
            {
                for (int x = 0; x < this.btnLocations.GetLength(2); x++)
                {
                    q = clsConfig.GetBtnLayoutInfo(clsUtil.getposid(), this.m_strFormType, this.m_strBusiType, x, y, _intpage, "0");

                    // Page 1, column 4, row 1 is never assigned or filled, so whatever is there
                    // stays as it is.
                    if (_intpage == 1 && x == 4 && y == 1)
                    {
                        continue;
                    }
                    else
                    {
                        // No row for the slot, or a code that was never registered, leaves the
                        // slot for a copy of the sample control.
                        if (q.Length == 0 || this.htBtns[q[0]["CODE"].ToString()] == null)
                        {
                            // The copy is added only when a sample is given and the slot has a
                            // recorded position. Index 0 puts it at the front of the z-order.
                            if (_defaultSampleControl != null && this.btnLocations[_intpage, y, x] != Point.Empty)
                            {
                                Control btn = CopyControlObject((Control)_defaultSampleControl);
                                btn.Location = this.btnLocations[_intpage, y, x];
                                ((ScrollableControl)_container).Controls.Add(btn);
                                ((ScrollableControl)_container).Controls.SetChildIndex(btn, 0);
                            }
                        }
                        else
                        {
                            // The configured button is moved into the slot, shown and brought to
                            // the front. Font and color are applied only if requested.
                            if (this.btnLocations[_intpage, y, x] != Point.Empty)
                            {
                                Control btn = (Control)this.htBtns[q[0]["CODE"].ToString()];
                                btn.Location = this.btnLocations[_intpage, y, x];
                                btn.Visible = true;
                                ((ScrollableControl)_container).Controls.SetChildIndex(btn, 0);
                                if (_bApplyFont)
                                {
                                    btn.Font = font;
                                }
                                if (_bApplyForeColor)
                                {
                                    btn.ForeColor = color;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new control with a fixed set of appearance properties copied from the source.
        /// Only the exact types POSButton, CheckBox and PictureBox are handled, and any other type,
        /// including subclasses, gives null. Text and event handlers are not copied, and Name is
        /// copied only for POSButton.
        /// </summary>
        public Control CopyControlObject(Control _control)
        {
            Control result = null;

            if (_control.GetType() == typeof(POSButton))
            {
                POSButton before = (POSButton)_control;
                result = new POSButton()
                {
                    BackColor = before.BackColor,
                    BackgroundImage = before.BackgroundImage,
                    BackgroundImageLayout = before.BackgroundImageLayout,
                    CImage = before.CImage,
                    FlatAppearance = { BorderSize = before.FlatAppearance.BorderSize },
                    FlatStyle = before.FlatStyle,
                    Font = before.Font,
                    ForeColor = before.ForeColor,
                    IMGLOCK = before.IMGLOCK,
                    Name = before.Name,
                    Size = before.Size
                };
            }
            else if (_control.GetType() == typeof(CheckBox))
            {
                CheckBox before = (CheckBox)_control;
                result = new CheckBox()
                {
                    Appearance = before.Appearance,
                    BackgroundImage = before.BackgroundImage,
                    BackgroundImageLayout = before.BackgroundImageLayout,
                    CausesValidation = before.CausesValidation,
                    FlatAppearance = { BorderSize = before.FlatAppearance.BorderSize },
                    FlatStyle = before.FlatStyle,
                    Font = before.Font,
                    ForeColor = before.ForeColor,
                    Size = before.Size,
                    TextAlign = before.TextAlign,
                    UseVisualStyleBackColor = before.UseVisualStyleBackColor,
                };
            }
            else if (_control.GetType() == typeof(PictureBox))
            {
                PictureBox before = (PictureBox)_control;
                result = new PictureBox()
                {
                    Size = before.Size,
                    BackgroundImage = before.BackgroundImage,
                    BackgroundImageLayout = before.BackgroundImageLayout
                };
            }

            return result;
        }


        /// <summary>
        /// Returns the color set by the last SetButtonLayout that read the config, or Color.Empty
        /// before that.
        /// </summary>
        public Color GetBtnForeColor()
        {
            return color;
        }

        public Font GetBtnFont()
        {
            return font;
        }

    }
}
