/*
 * Shows a line chart of eight percentage series computed from a per-version count array, with one
 * checkbox per series to show or hide it. The constructor builds the controls and then fills the
 * chart. Each series name is the key that its checkbox handler later looks up. Saving a
 * spreadsheet goes through the shared application object and runs only after its license check
 * returns 0. On closing, a licensed user with no saved spreadsheet is asked to confirm. The
 * comparison is then ended and the calling form is shown again.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace CodeMeasure
{   //  Begin Namespace CodeMeasure

public partial class GraphForm:Form
{
   /// <summary>
   /// Form passed in by the caller; it is shown again whenever this form closes without being
   /// cancelled.
   /// </summary>
   Form mf1;
   /// <summary>
   /// Application object shared with the caller. It supplies the license check, the spreadsheet
   /// filename and writer, error messages and EndComparison.
   /// </summary>
   CodeMeasureApp cma1;
   /// <summary>
   /// Becomes true only after WriteSSfile returns 0, and is never reset afterward. FormClosing
   /// reads it to decide whether to warn about an unsaved analysis.
   /// </summary>
   bool SSFileSaved;

/// <summary>
/// CLOC_array holds one row per version, indexed by the chart's x value, and columns of counts.
/// Only rows 0 to NumCompletedVersions - 1 are read.
/// </summary>
public GraphForm(
   int[,] CLOC_array,
   int NumCompletedVersions,
   Form mf,
   CodeMeasureApp cm
   )
{   //  Begin GraphForm constructor

InitializeComponent();
// Must run after InitializeComponent, because it adds the title, chart area and series to chart1
// and the legend that InitializeComponent creates.
InitializeVariables(CLOC_array,NumCompletedVersions,mf,cm);

}   //  End of GraphForm constructor

private Chart chart1;
/// <summary>
/// Every checkbox starts checked, matching every series starting enabled and listed in the legend.
/// </summary>
private CheckBox Checkbox_NewModFiles;
private CheckBox Checkbox_NewModFilesToBase;
private CheckBox Checkbox_ContinuingFiles;
private CheckBox Checkbox_UnmodContinuingFiles;
private CheckBox Checkbox_CLOCchange;
private CheckBox Checkbox_CLOCchangeToBase;
private CheckBox Checkbox_LOCgrowth;
private CheckBox Checkbox_UnmodContinuingLOC;
private Button SaveButton;
private Button CloseButton;
private SaveFileDialog saveSSFileDialog;
private System.ComponentModel.IContainer components;


/// <summary>
/// Creates and positions the chart, checkboxes and buttons, and wires their event handlers. It also
/// creates the legend named "Legend1", which each series refers to by that name.
/// </summary>
private void InitializeComponent()
{   //  Begin InitializeComponent

System.Windows.Forms.DataVisualization.Charting.Legend legend3 = new System.Windows.Forms.DataVisualization.Charting.Legend();
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphForm));
this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
this.Checkbox_NewModFiles = new System.Windows.Forms.CheckBox();
this.Checkbox_NewModFilesToBase = new System.Windows.Forms.CheckBox();
this.Checkbox_ContinuingFiles = new System.Windows.Forms.CheckBox();
this.Checkbox_UnmodContinuingFiles = new System.Windows.Forms.CheckBox();
this.Checkbox_CLOCchange = new System.Windows.Forms.CheckBox();
this.Checkbox_CLOCchangeToBase = new System.Windows.Forms.CheckBox();
this.Checkbox_LOCgrowth = new System.Windows.Forms.CheckBox();
this.Checkbox_UnmodContinuingLOC = new System.Windows.Forms.CheckBox();
this.SaveButton = new System.Windows.Forms.Button();
this.CloseButton = new System.Windows.Forms.Button();
this.saveSSFileDialog = new System.Windows.Forms.SaveFileDialog();
((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
this.SuspendLayout();
// 
// 	chart1
// 	
this.chart1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
	 | AnchorStyles.Left) 
	 | AnchorStyles.Right;
this.chart1.DataSource = this.chart1.Titles;
legend3.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom;
legend3.Name = "Legend1";
this.chart1.Legends.Add(legend3);
this.chart1.Location = new System.Drawing.Point(12, 12);
this.chart1.Name = "chart1";
this.chart1.Size = new System.Drawing.Size(748, 330);
this.chart1.TabIndex = 0;
this.chart1.Text = "CLOC";
// 
// 	Checkbox_NewModFiles
// 	
this.Checkbox_NewModFiles.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_NewModFiles.AutoSize = true;
this.Checkbox_NewModFiles.Checked = true;
this.Checkbox_NewModFiles.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_NewModFiles.Location = new System.Drawing.Point(17, 353);
this.Checkbox_NewModFiles.Name = "Checkbox_NewModFiles";
this.Checkbox_NewModFiles.Size = new System.Drawing.Size(98, 17);
this.Checkbox_NewModFiles.TabIndex = 1;
this.Checkbox_NewModFiles.Text = "New/Mod Files";
this.Checkbox_NewModFiles.UseVisualStyleBackColor = true;
this.Checkbox_NewModFiles.CheckedChanged += new System.EventHandler(this.Checkbox_NewModFiles_CheckedChanged);
// 
// 	Checkbox_NewModFilesToBase
// 	
this.Checkbox_NewModFilesToBase.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_NewModFilesToBase.AutoSize = true;
this.Checkbox_NewModFilesToBase.Checked = true;
this.Checkbox_NewModFilesToBase.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_NewModFilesToBase.Location = new System.Drawing.Point(17, 376);
this.Checkbox_NewModFilesToBase.Name = "Checkbox_NewModFilesToBase";
this.Checkbox_NewModFilesToBase.Size = new System.Drawing.Size(137, 17);
this.Checkbox_NewModFilesToBase.TabIndex = 2;
this.Checkbox_NewModFilesToBase.Text = "New/Mod Files to Base";
this.Checkbox_NewModFilesToBase.UseVisualStyleBackColor = true;
this.Checkbox_NewModFilesToBase.CheckedChanged += new System.EventHandler(this.Checkbox_NewModFilesToBase_CheckedChanged);
// 
// 	Checkbox_ContinuingFiles
// 	
this.Checkbox_ContinuingFiles.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_ContinuingFiles.AutoSize = true;
this.Checkbox_ContinuingFiles.Checked = true;
this.Checkbox_ContinuingFiles.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_ContinuingFiles.Location = new System.Drawing.Point(162, 353);
this.Checkbox_ContinuingFiles.Name = "Checkbox_ContinuingFiles";
this.Checkbox_ContinuingFiles.Size = new System.Drawing.Size(100, 17);
this.Checkbox_ContinuingFiles.TabIndex = 3;
this.Checkbox_ContinuingFiles.Text = "Continuing Files";
this.Checkbox_ContinuingFiles.UseVisualStyleBackColor = true;
this.Checkbox_ContinuingFiles.CheckedChanged += new System.EventHandler(this.Checkbox_ContinuingFiles_CheckedChanged);
// 
// 	Checkbox_UnmodContinuingFiles
// 	
this.Checkbox_UnmodContinuingFiles.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_UnmodContinuingFiles.AutoSize = true;
this.Checkbox_UnmodContinuingFiles.Checked = true;
this.Checkbox_UnmodContinuingFiles.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_UnmodContinuingFiles.Location = new System.Drawing.Point(162, 376);
this.Checkbox_UnmodContinuingFiles.Name = "Checkbox_UnmodContinuingFiles";
this.Checkbox_UnmodContinuingFiles.Size = new System.Drawing.Size(137, 17);
this.Checkbox_UnmodContinuingFiles.TabIndex = 4;
this.Checkbox_UnmodContinuingFiles.Text = "Unmod Continuing Files";
this.Checkbox_UnmodContinuingFiles.UseVisualStyleBackColor = true;
this.Checkbox_UnmodContinuingFiles.CheckedChanged += new System.EventHandler(this.Checkbox_UnmodContinuingFiles_CheckedChanged);
// 
// 	Checkbox_CLOCchange
// 	
this.Checkbox_CLOCchange.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_CLOCchange.AutoSize = true;
this.Checkbox_CLOCchange.Checked = true;
this.Checkbox_CLOCchange.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_CLOCchange.Location = new System.Drawing.Point(307, 353);
this.Checkbox_CLOCchange.Name = "Checkbox_CLOCchange";
this.Checkbox_CLOCchange.Size = new System.Drawing.Size(94, 17);
this.Checkbox_CLOCchange.TabIndex = 5;
this.Checkbox_CLOCchange.Text = "CLOC Change";
this.Checkbox_CLOCchange.UseVisualStyleBackColor = true;
this.Checkbox_CLOCchange.CheckedChanged += new System.EventHandler(this.Checkbox_CLOCchange_CheckedChanged);
// 
// 	Checkbox_CLOCchangeToBase
// 	
this.Checkbox_CLOCchangeToBase.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_CLOCchangeToBase.AutoSize = true;
this.Checkbox_CLOCchangeToBase.Checked = true;
this.Checkbox_CLOCchangeToBase.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_CLOCchangeToBase.Location = new System.Drawing.Point(307, 376);
this.Checkbox_CLOCchangeToBase.Name = "Checkbox_CLOCchangeToBase";
this.Checkbox_CLOCchangeToBase.Size = new System.Drawing.Size(133, 17);
this.Checkbox_CLOCchangeToBase.TabIndex = 6;
this.Checkbox_CLOCchangeToBase.Text = "CLOC Change to Base";
this.Checkbox_CLOCchangeToBase.UseVisualStyleBackColor = true;
this.Checkbox_CLOCchangeToBase.CheckedChanged += new System.EventHandler(this.Checkbox_CLOCchangeToBase_CheckedChanged);
// 
// 	Checkbox_LOCgrowth
// 	
this.Checkbox_LOCgrowth.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_LOCgrowth.AutoSize = true;
this.Checkbox_LOCgrowth.Checked = true;
this.Checkbox_LOCgrowth.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_LOCgrowth.Location = new System.Drawing.Point(448, 353);
this.Checkbox_LOCgrowth.Name = "Checkbox_LOCgrowth";
this.Checkbox_LOCgrowth.Size = new System.Drawing.Size(84, 17);
this.Checkbox_LOCgrowth.TabIndex = 7;
this.Checkbox_LOCgrowth.Text = "LOC Growth";
this.Checkbox_LOCgrowth.UseVisualStyleBackColor = true;
this.Checkbox_LOCgrowth.CheckedChanged += new System.EventHandler(this.Checkbox_LOCgrowth_CheckedChanged);
// 
// 	Checkbox_UnmodContinuingLOC
// 	
this.Checkbox_UnmodContinuingLOC.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
this.Checkbox_UnmodContinuingLOC.AutoSize = true;
this.Checkbox_UnmodContinuingLOC.Checked = true;
this.Checkbox_UnmodContinuingLOC.CheckState = System.Windows.Forms.CheckState.Checked;
this.Checkbox_UnmodContinuingLOC.Location = new System.Drawing.Point(448, 376);
this.Checkbox_UnmodContinuingLOC.Name = "Checkbox_UnmodContinuingLOC";
this.Checkbox_UnmodContinuingLOC.Size = new System.Drawing.Size(137, 17);
this.Checkbox_UnmodContinuingLOC.TabIndex = 8;
this.Checkbox_UnmodContinuingLOC.Text = "Unmod Continuing LOC";
this.Checkbox_UnmodContinuingLOC.UseVisualStyleBackColor = true;
this.Checkbox_UnmodContinuingLOC.CheckedChanged += new System.EventHandler(this.Checkbox_UnmodContinuingLOC_CheckedChanged);
// 
// 	SaveButton
// 	
this.SaveButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
this.SaveButton.Location = new System.Drawing.Point(608, 354);
this.SaveButton.Name = "SaveButton";
this.SaveButton.Size = new System.Drawing.Size(73, 39);
this.SaveButton.TabIndex = 9;
this.SaveButton.Text = "Save...";
this.SaveButton.UseVisualStyleBackColor = true;
this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
// 
// 	CloseButton
// 	
this.CloseButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
this.CloseButton.Location = new System.Drawing.Point(687, 354);
this.CloseButton.Name = "CloseButton";
this.CloseButton.Size = new System.Drawing.Size(73, 39);
this.CloseButton.TabIndex = 10;
this.CloseButton.Text = "Close";
this.CloseButton.UseVisualStyleBackColor = true;
this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
// 
// 	saveSSFileDialog
// 	
this.saveSSFileDialog.DefaultExt = "csv";
this.saveSSFileDialog.FileName = "CodeMeasure.csv";
this.saveSSFileDialog.Filter = "Spreadsheet files (*.csv)|*.csv";
this.saveSSFileDialog.Title = "Save CodeMeasure Spreadsheet File";
// 
// 	GraphForm
// 	
this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
this.AutoScaleMode = AutoScaleMode.Font;
this.ClientSize = new System.Drawing.Size(772, 407);
this.Controls.Add(this.CloseButton);
this.Controls.Add(this.SaveButton);
this.Controls.Add(this.Checkbox_UnmodContinuingLOC);
this.Controls.Add(this.Checkbox_LOCgrowth);
this.Controls.Add(this.Checkbox_CLOCchangeToBase);
this.Controls.Add(this.Checkbox_CLOCchange);
this.Controls.Add(this.Checkbox_UnmodContinuingFiles);
this.Controls.Add(this.Checkbox_ContinuingFiles);
this.Controls.Add(this.Checkbox_NewModFilesToBase);
this.Controls.Add(this.Checkbox_NewModFiles);
this.Controls.Add(this.chart1);
this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
this.MinimumSize = new System.Drawing.Size(788, 445);
this.Name = "GraphForm";
this.Text = "CLOC Graph";
this.FormClosing += new FormClosingEventHandler(this.GraphForm_FormClosing);
((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
this.ResumeLayout(false);
this.PerformLayout();

}   //  End of InitializeComponent


/// <summary>
/// Stores the caller references and clears the saved flag, then adds the title, the chart area and
/// the eight series. Each series gets one point per version, with x equal to the row index and y
/// equal to a whole-number percentage. A zero denominator plots 0 instead of dividing. Math.Round
/// uses its default to-even rounding, so 12.5 becomes 12 and 13.5 becomes 14.
/// </summary>
private void InitializeVariables(
   int[,] CLOC_array,
   int NumCompletedVersions,
   Form mf,
   CodeMeasureApp cm
   )
{   //  Begin InitializeVariables

mf1 = mf;
cma1 = cm;
SSFileSaved = false;

//  Add a Title
Title t1 = new Title();
t1.Name = "Title1";
t1.Text = "CLOC Analysis";
this.chart1.Titles.Add(t1);

//  Add ChartArea object
System.Windows.Forms.DataVisualization.Charting.ChartArea CA = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
// The x range matches the point x values 0 through NumCompletedVersions - 1. For example, 5
// versions give an axis from 0 to 4.
CA.AxisX.Maximum = NumCompletedVersions - 1;
CA.AxisX.Minimum = 0;
CA.AxisX.Title = "Versions";
CA.AxisY.Title = "Percent";
CA.Name = "ChartArea1";
this.chart1.ChartAreas.Add(CA);

//  Chart components
System.Windows.Forms.DataVisualization.Charting.Series Series_NewModFiles = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_NewModFilesToBase = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_ContinuingFiles = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_UnmodContinuingFiles = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_CLOCchange = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_CLOCchangeToBase = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_LOCgrowth = new System.Windows.Forms.DataVisualization.Charting.Series();
System.Windows.Forms.DataVisualization.Charting.Series Series_UnmodContinuingLOC = new System.Windows.Forms.DataVisualization.Charting.Series();

// i is the row and x value; j is the rounded percentage, reused by all eight loops.
int i, j;

//  New/Mod Files
 
Series_NewModFiles.ChartArea = "ChartArea1";
Series_NewModFiles.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_NewModFiles.Legend = "Legend1";
Series_NewModFiles.Name = "New/Mod Files";
Series_NewModFiles.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
Series_NewModFiles.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin first for loop

   // A zero count in column 1 would make the ratio non-finite, so the point is plotted at 0.
   if(CLOC_array[i, 1] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Plots 100 minus the column 13 / column 1 percentage, the complement of the "Unmod
         // Continuing Files" series. For example, column 1 = 40 and column 13 = 30 gives (1 -
         // 0.75) * 100 = 25.
         j = (int)Math.Round(((1.0) - ((CLOC_array[i, 13]*1.0)/(CLOC_array[i, 1]*1.0)))*100.0);
         }   //  End of else
   Series_NewModFiles.Points.AddXY(i,j);

}   //  End of first for loop
// The name set above is the key that Checkbox_NewModFiles_CheckedChanged passes to FindByName, so
// both must change together. The same holds for every series below.
this.chart1.Series.Add(Series_NewModFiles);

//  New/Mod Files to Base

Series_NewModFilesToBase.ChartArea = "ChartArea1";
Series_NewModFilesToBase.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_NewModFilesToBase.Legend = "Legend1";
Series_NewModFilesToBase.Name = "New/Mod Files to Base";
Series_NewModFilesToBase.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
Series_NewModFilesToBase.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin second for loop

   // This series divides by column 0, so that column is the one checked for zero.
   if(CLOC_array[i, 0] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Takes (column 1 - column 13) / column 0. For example, 40, 30 and 50 give 10 / 50 * 100
         // = 20.
         j = (int)Math.Round(((((CLOC_array[i, 1]*1.0) - (CLOC_array[i, 13]*1.0))/(CLOC_array[i, 0]*1.0)))*100.0);
         }   //  End of else
   Series_NewModFilesToBase.Points.AddXY(i,j);

}   //  End of second for loop
this.chart1.Series.Add(Series_NewModFilesToBase);

//  Continuing Files

Series_ContinuingFiles.ChartArea = "ChartArea1";
Series_ContinuingFiles.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_ContinuingFiles.Legend = "Legend1";
Series_ContinuingFiles.Name = "Continuing Files";
Series_ContinuingFiles.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
Series_ContinuingFiles.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin third for loop

   if(CLOC_array[i, 1] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Column 8 as a percentage of column 1. For example, 36 of 40 gives 90.
         j = (int)Math.Round(((CLOC_array[i, 8]*1.0)/(CLOC_array[i, 1]*1.0))*100.0);
         }   //  End of else
   Series_ContinuingFiles.Points.AddXY(i,j);

}   //  End of third for loop
this.chart1.Series.Add(Series_ContinuingFiles);

//  Unmodified Continuing Files

Series_UnmodContinuingFiles.ChartArea = "ChartArea1";
Series_UnmodContinuingFiles.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_UnmodContinuingFiles.Legend = "Legend1";
Series_UnmodContinuingFiles.Name = "Unmod Continuing Files";
Series_UnmodContinuingFiles.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
Series_UnmodContinuingFiles.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin fourth for loop

   if(CLOC_array[i, 1] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Column 13 / column 1. Before rounding, it and the "New/Mod Files" value add up to 100.
         j = (int)Math.Round(((CLOC_array[i, 13]*1.0)/(CLOC_array[i, 1]*1.0))*100.0);
         }   //  End of else
   Series_UnmodContinuingFiles.Points.AddXY(i,j);

}   //  End of fourth for loop
this.chart1.Series.Add(Series_UnmodContinuingFiles);

//  CLOC Change

Series_CLOCchange.ChartArea = "ChartArea1";
Series_CLOCchange.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_CLOCchange.Legend = "Legend1";
Series_CLOCchange.Name = "CLOC Change";
Series_CLOCchange.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.UInt32;
Series_CLOCchange.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin fifth for loop

   if(CLOC_array[i, 4] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Column 5 as a percentage of column 4. For example, 12 of 200 gives 6.
         j = (int)Math.Round(((CLOC_array[i, 5]*1.0)/(CLOC_array[i, 4]*1.0))*100.0);
         }   //  End of else
   Series_CLOCchange.Points.AddXY(i,j);

}   //  End of fifth for loop
this.chart1.Series.Add(Series_CLOCchange);

//  CLOC Change to Base

Series_CLOCchangeToBase.ChartArea = "ChartArea1";
Series_CLOCchangeToBase.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_CLOCchangeToBase.Legend = "Legend1";
Series_CLOCchangeToBase.Name = "CLOC Change to Base";
Series_CLOCchangeToBase.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
Series_CLOCchangeToBase.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin sixth for loop

   // Column 3 is the denominator here and in "LOC Growth", so it is the one checked.
   if(CLOC_array[i, 3] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Same numerator as "CLOC Change", but divided by column 3 instead of column 4.
         j = (int)Math.Round(((CLOC_array[i, 5]*1.0)/(CLOC_array[i, 3]*1.0))*100.0);
         }   //  End of else
   Series_CLOCchangeToBase.Points.AddXY(i,j);

}   //  End of sixth for loop
this.chart1.Series.Add(Series_CLOCchangeToBase);

//  LOC Growth

Series_LOCgrowth.ChartArea = "ChartArea1";
Series_LOCgrowth.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_LOCgrowth.Legend = "Legend1";
Series_LOCgrowth.Name = "LOC Growth";
Series_LOCgrowth.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
Series_LOCgrowth.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin seventh for loop

   if(CLOC_array[i, 3] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Column 4 over column 3 can exceed 100. For example, 220 over 200 gives 110.
         j = (int)Math.Round(((CLOC_array[i, 4]*1.0)/(CLOC_array[i, 3]*1.0))*100.0);
         }   //  End of else
   Series_LOCgrowth.Points.AddXY(i,j);

}   //  End of seventh for loop
this.chart1.Series.Add(Series_LOCgrowth);

//  Unmodified Continuing LOC

Series_UnmodContinuingLOC.ChartArea = "ChartArea1";
Series_UnmodContinuingLOC.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
Series_UnmodContinuingLOC.Legend = "Legend1";
Series_UnmodContinuingLOC.Name = "Unmod Continuing LOC";
Series_UnmodContinuingLOC.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
Series_UnmodContinuingLOC.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int32;
for(i = 0; i < NumCompletedVersions; i++)
   {   //  Begin eighth for loop

   if(CLOC_array[i, 4] == 0)
      {   //  Begin if
      j = 0;
      }
      else
         {   //  Begin else
         // Column 11 as a percentage of column 4, the same denominator as "CLOC Change".
         j = (int)Math.Round(((CLOC_array[i, 11]*1.0)/(CLOC_array[i, 4]*1.0))*100.0);
         }   //  End of else
   Series_UnmodContinuingLOC.Points.AddXY(i,j);

}   //  End of eighth for loop
this.chart1.Series.Add(Series_UnmodContinuingLOC);

}   //  End of InitializeVariables


/// <summary>
/// Enabled controls whether the line is drawn, and IsVisibleInLegend removes or restores its legend
/// entry. FindByName returns null for an unknown name, so a name that differs from the one set in
/// InitializeVariables ends in a null dereference here. The other seven handlers follow the same
/// pattern.
/// </summary>
private void Checkbox_NewModFiles_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_NewModFiles_CheckedChanged

if(Checkbox_NewModFiles.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("New/Mod Files").Enabled = true;
   this.chart1.Series.FindByName("New/Mod Files").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("New/Mod Files").Enabled = false;
      this.chart1.Series.FindByName("New/Mod Files").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_NewModFiles_CheckedChanged


/// <summary>
/// Shows or hides the "New/Mod Files to Base" series and its legend entry.
/// </summary>
private void Checkbox_NewModFilesToBase_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_NewModFilesToBase_CheckedChanged

if(Checkbox_NewModFilesToBase.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("New/Mod Files to Base").Enabled = true;
   this.chart1.Series.FindByName("New/Mod Files to Base").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("New/Mod Files to Base").Enabled = false;
      this.chart1.Series.FindByName("New/Mod Files to Base").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_NewModFilesToBase_CheckedChanged


/// <summary>
/// Shows or hides the "Continuing Files" series and its legend entry.
/// </summary>
private void Checkbox_ContinuingFiles_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_ContinuingFiles_CheckedChanged

if(Checkbox_ContinuingFiles.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("Continuing Files").Enabled = true;
   this.chart1.Series.FindByName("Continuing Files").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("Continuing Files").Enabled = false;
      this.chart1.Series.FindByName("Continuing Files").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_ContinuingFiles_CheckedChanged


/// <summary>
/// Shows or hides the "Unmod Continuing Files" series and its legend entry.
/// </summary>
private void Checkbox_UnmodContinuingFiles_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_UnmodContinuingFiles_CheckedChanged

if(Checkbox_UnmodContinuingFiles.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("Unmod Continuing Files").Enabled = true;
   this.chart1.Series.FindByName("Unmod Continuing Files").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("Unmod Continuing Files").Enabled = false;
      this.chart1.Series.FindByName("Unmod Continuing Files").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_UnmodContinuingFiles_CheckedChanged


/// <summary>
/// Shows or hides the "CLOC Change" series and its legend entry.
/// </summary>
private void Checkbox_CLOCchange_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_CLOCchange_CheckedChanged

if(Checkbox_CLOCchange.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("CLOC Change").Enabled = true;
   this.chart1.Series.FindByName("CLOC Change").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("CLOC Change").Enabled = false;
      this.chart1.Series.FindByName("CLOC Change").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_CLOCchange_CheckedChanged


/// <summary>
/// Shows or hides the "CLOC Change to Base" series and its legend entry.
/// </summary>
private void Checkbox_CLOCchangeToBase_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_CLOCchangeToBase_CheckedChanged

if(Checkbox_CLOCchangeToBase.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("CLOC Change to Base").Enabled = true;
   this.chart1.Series.FindByName("CLOC Change to Base").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("CLOC Change to Base").Enabled = false;
      this.chart1.Series.FindByName("CLOC Change to Base").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_CLOCchangeToBase_CheckedChanged


/// <summary>
/// Shows or hides the "LOC Growth" series and its legend entry.
/// </summary>
private void Checkbox_LOCgrowth_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_LOCgrowth_CheckedChanged

if(Checkbox_LOCgrowth.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("LOC Growth").Enabled = true;
   this.chart1.Series.FindByName("LOC Growth").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("LOC Growth").Enabled = false;
      this.chart1.Series.FindByName("LOC Growth").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_LOCgrowth_CheckedChanged


/// <summary>
/// Shows or hides the "Unmod Continuing LOC" series and its legend entry.
/// </summary>
private void Checkbox_UnmodContinuingLOC_CheckedChanged(object sender, EventArgs e)
{   //  Begin Checkbox_UnmodContinuingLOC_CheckedChanged

if(Checkbox_UnmodContinuingLOC.Checked == true)
   {   //  Begin if
   this.chart1.Series.FindByName("Unmod Continuing LOC").Enabled = true;
   this.chart1.Series.FindByName("Unmod Continuing LOC").IsVisibleInLegend = true;
   }
   else
      {   //  Begin else
      this.chart1.Series.FindByName("Unmod Continuing LOC").Enabled = false;
      this.chart1.Series.FindByName("Unmod Continuing LOC").IsVisibleInLegend = false;
      }   //  End of else

}   //  End of Checkbox_UnmodContinuingLOC_CheckedChanged


/// <summary>
/// Declared unsafe because it sets cma1.SSFilename from convert_string_to_char and releases it with
/// Module1.free. A nonzero license result shows its error message and skips the file dialog.
/// Cancelling the dialog does nothing.
/// </summary>
private unsafe void SaveButton_Click(object sender, EventArgs e)
{   //  Begin SaveButton_Click

int CryptRV, Status;

//  Saving the spreadsheet is a licensed option
CryptRV = cma1.CRYP_CheckLicense();
if(CryptRV != 0)
   {   //  Begin if
   MessageBox.Show(cma1.getErrorMessage(CryptRV),("License error"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
   }   //  End of if
   else if(saveSSFileDialog.ShowDialog() == DialogResult.OK)
      {   //  Begin else
      // WriteSSfile takes its target path from cma1.SSFilename, so the name must be set before the
      // call.
      cma1.SSFilename = cma1.convert_string_to_char(saveSSFileDialog.FileName);
      Status = cma1.WriteSSfile();
      // Frees the converted name right after writing, then nulls the field so no freed value stays
      // in it.
      Module1.free(cma1.SSFilename);
      cma1.SSFilename = null;
      // Only a 0 status marks the analysis as saved. A failed save leaves the flag as it was and
      // shows the error for that status.
      if(Status == 0)
         {   //  Begin double if
         SSFileSaved = true;
         }   //  End of double if
         else
            {   //  Begin double else
            MessageBox.Show(cma1.getErrorMessage(Status),("Error"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
            }   //  End of double else
      }   //  End of else

}   //  End of SaveButton_Click


private void CloseButton_Click(object sender, EventArgs e)
{   //  Begin CloseButton_Click

// Close raises FormClosing, which may cancel it, so this click does not always close the form.
Close();

}   //  End of CloseButton_Click


/// <summary>
/// Also runs when the window is closed by other means. The warning is asked only when nothing was
/// saved and the license check returns 0, since saving is refused otherwise. Answering No sets
/// Cancel, which keeps the form open and skips EndComparison. Every other path ends the comparison
/// and shows the caller's form again.
/// </summary>
private void GraphForm_FormClosing(object sender, FormClosingEventArgs e)
{   //  Begin GraphForm_FormClosing

int CryptRV;

//  Check for license number being installed
CryptRV = cma1.CRYP_CheckLicense();
//  Check whether no license number was found
if((SSFileSaved == false) && (CryptRV == 0))
   {   //  Begin if
   if(MessageBox.Show(("CLOC analysis has not been saved to a spreadsheet. Continue anyway?"),("NOTE"),MessageBoxButtons.YesNo,MessageBoxIcon.Warning) == DialogResult.No)
   {   //  Begin double if
   e.Cancel = true;
   }   //  End of double if
      else
         {   //  Begin else
         cma1.EndComparison();
         mf1.Show();
         }   //  End of else
   }
   else
      {   //  Begin else
      cma1.EndComparison();
      mf1.Show();
      }   //  End of else

}   //  End of GraphForm_FormClosing


/// <summary>
/// Disposes the designer component container only on an explicit dispose. base.Dispose sits in
/// finally so it still runs if that throws.
/// </summary>
protected override void Dispose(bool disposing)
{   //  Begin Dispose
try
{   //  Begin try
if(disposing && (components != null))
   {   //  Begin if
   components.Dispose();
   }   //  End of if

}   //  End of try
   finally
      {   //  Begin finally
       base.Dispose(disposing);
      }   //  End of finally

}   //  End of Dispose

}   //  End of Class GraphForm

 
}   //  End of Namespace CodeMeasure
