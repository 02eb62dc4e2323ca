using System;
using _3S.CoDeSys.Controls.Controls;
using System.Windows.Forms;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Editor for cells of the tables in a 'Remote Device'.
    /// </summary>
    public class MyGenericCellTreeTableViewEditor: ITreeTableViewEditor
    {
        ////////////////////////////////////////////////////////////////////////
        // member variables
        ////////////////////////////////////////////////////////////////////////

        private bool _bSilent;   			// reject invalid values or convert them silently?

        ////////////////////////////////////////////////////////////////////////
        // construction
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Create new editor.
        /// </summary>
        /// <param name="bSilent">Reject invalid values or convert them silently?</param>
        public MyGenericCellTreeTableViewEditor(bool bSilent) : base()
        {
            // true clamps an invalid range or real value to its limits; false makes AcceptEdit
            // throw instead.
            _bSilent = bSilent;
        }


        ////////////////////////////////////////////////////////////////////////
        // implementation of ITreeTableViewEditor
        ////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Return a control, which allows inline editing of the node.
        /// </summary>
        /// <param name="node">node to be edited</param>
        /// <param name="nColumnIndex">column of the node to edit</param>
        /// <param name="cImmediate">If value is '\0', select text for editing; otherwise, use this character as initial value for editing.</param>
        /// <param name="bEditComplete">Set this flag to <c>true</c>. if editing the cell is complete after the Control is returned.</param>
        /// <returns>Control to allow editing.</returns>
        public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
        {
            if (node == null) throw new ArgumentNullException("node");

            // get view
            TreeTableView view = node.View;
            if (view == null)
                throw new ArgumentException("The node is not associated with a view.");

            // get cell data
            GenericCellTreeTableViewCellData data = node.CellValues[nColumnIndex] as GenericCellTreeTableViewCellData;
            if(data == null)
                throw new ArgumentException("The node does not contain GenericCellTreeTableViewCellData.");
            
            // switch depending on cell type
            if(data.Type == GenericCellDataType.Choice)
            {   // on choice type create a dropdown combobox
                FixedChoiceCellTreeTableViewCellData choice =  data as FixedChoiceCellTreeTableViewCellData;
                if(choice != null)
                {
                    ComboBox comboBox = new ComboBox();
                    comboBox.BackColor = view.BackColor;
                    comboBox.Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Contents);
                    // DropDownList prevents free text, so the selected index always refers to an
                    // entry in choice.Items.
                    comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                    comboBox.Font = view.Font;
                    comboBox.ForeColor = view.ForeColor;
                    comboBox.IntegralHeight = true;
                    comboBox.Sorted = false;

                    foreach(object item in choice.Items)
                    {
                        // Items are added in the same order as choice.Items, so a combo index maps
                        // straight back to a choice index in AcceptEdit.
                        comboBox.Items.Add(item.ToString());
                    }
                    comboBox.SelectedIndex = choice.Selection;
                    // The Tag holds the original cell data. AcceptEdit reads the type, limits and
                    // converter from it, because the control itself only carries text.
                    comboBox.Tag = choice;
                    
                    return comboBox; // return combobox control to editor
                }
            }
            else if(data.Type == GenericCellDataType.Range ||
                    data.Type == GenericCellDataType.Real)
            {   // on these types create a textbox
                GenericCellTreeTableViewCellData range = data;
                if(range != null)
                {
                    HorizontalAlignment textAlign = view.Columns[nColumnIndex].TextAlign;
                    TextBox textBox = new TextBox();
                    textBox.BackColor = view.BackColor;
                    textBox.BorderStyle = BorderStyle.FixedSingle;
                    textBox.Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Contents);
                    textBox.Font = view.Font;
                    textBox.ForeColor = view.ForeColor;

                    // When editing was started by a keystroke, that character replaces the old
                    // text. For example, typing '5' opens the box with the text "5".
                    textBox.Text = cImmediate == 0 ? this.ConvertToString(range) : cImmediate.ToString();
                    textBox.TextAlign = textAlign;

                    textBox.Tag = range;

                    // The caret is placed after the typed character so that further keystrokes
                    // append to it instead of replacing it.
                    if(cImmediate == 0)
                        textBox.SelectAll();
                    else
                        textBox.Select(1, 0);

                    return textBox; // return textbox control to editor
                }
            }
            return null;
        }
        
        
        /// <summary>
        /// Verify changes done by the user and return new value.
        /// Callback for inline editing.
        /// </summary>
        /// <param name="node">edited node</param>
        /// <param name="control">editing control, which was created in <see cref="BeginEdit"/></param>
        /// <returns>new value</returns>
        public object AcceptEdit(TreeTableViewNode node, Control control )
        {   
            // get cell data
            GenericCellTreeTableViewCellData data = (GenericCellTreeTableViewCellData)control.Tag;
            
            // return new value depending on cell type
            if(data.Type == GenericCellDataType.Choice)
            {   // choice type
                FixedChoiceCellTreeTableViewCellData choice = data  as FixedChoiceCellTreeTableViewCellData;
                if(choice != null)
                {
                    // A new cell data object is returned instead of changing the old one. The
                    // items list is reused and only the selection changes.
                    return new FixedChoiceCellTreeTableViewCellData(((ComboBox)control).SelectedIndex, choice.Items);
                }
            }
            else if(data.Type == GenericCellDataType.Range)
            {   // range type
                Range32CellTreeTableViewCellData range = data as Range32CellTreeTableViewCellData;
                if(range != null)
                {
                    string stValue = ((TextBox)control).Text;
                    // Validate and Trim go through the cell's converter. Unparsable text makes the
                    // converter throw, and that exception escapes even in silent mode.
                    if(!range.Validate(stValue))
                    {
                        if( _bSilent)
                            stValue = range.Trim(stValue);
                        else
                            throw new Exception(PELTELOR.ElreVia.Ethercat.Strings.Error_Value_not_allowed);
                    }
                    // The limits, signedness and converter are carried over, so the next edit is
                    // checked against the same range.
                    return new Range32CellTreeTableViewCellData(stValue, range.Min, range.Max, range.Signed, range.Converter);
                }
            }
            else if(data.Type == GenericCellDataType.Real)
            {   // real type
                RealCellTreeTableViewCellData real = data as RealCellTreeTableViewCellData;
                if(real != null)
                {
                    string stValue = ((TextBox)control).Text;
                    if(!real.Validate(stValue))
                    {
                        if( _bSilent)
                            stValue = real.Trim(stValue);
                        else
                            throw new Exception(PELTELOR.ElreVia.Ethercat.Strings.Error_Value_not_allowed);
                    }
                    return new RealCellTreeTableViewCellData(stValue, real.Min, real.Max, real.Converter);
                }
            }
            // all other types
            return null;
        }

        /// <summary>
        ///  Return whether the editor allows editing by single click.
        /// </summary>
        /// <param name="node">actually selected node</param>
        /// <param name="nColumnIndex">actually selected column</param>
        /// <returns><c>true</c> if editing the node shall start with single click.</returns>
        public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
        {
            // Editing never starts with a single click; a cell must be activated in the usual way.
            return false;
        }

        // convert value into text for editing
        protected string ConvertToString(Object value)
        {
            GenericCellTreeTableViewCellData item = value as GenericCellTreeTableViewCellData;
            if(item == null)
                return string.Empty;

            return item.ToString();
        }

        /// <summary>
        /// Both editors are shared singletons. They hold no per-edit state, because everything an
        /// edit needs travels in control.Tag.
        /// </summary>
        private static ITreeTableViewEditor s_silent = new MyGenericCellTreeTableViewEditor(true);

        /// <summary>
        /// A silent editor for <see cref="GenericCellTreeTableViewCellData"/>; invalid values will be converted silently.
        /// </summary>
        public static ITreeTableViewEditor Silent
        {
            get
            {
                return s_silent;
            }
        }

        private static ITreeTableViewEditor s_prompt = new MyGenericCellTreeTableViewEditor(false);

        /// <summary>
        /// Return a prompting editor for <see cref="GenericCellTreeTableViewCellData"/>; invalid values will just be rejected.
        /// </summary>
        public static ITreeTableViewEditor Prompt
        {
            get
            {
                return s_prompt;
            }
        }
    }
}
