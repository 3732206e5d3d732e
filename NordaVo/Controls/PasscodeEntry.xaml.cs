/*
 * Shows a row of single-character entry cells and keeps the bindable Passcode string in step with
 * them. Setting PasscodeLength rebuilds the cell list. Typing in a cell rebuilds Passcode from the
 * cell texts and moves focus forward, or back when a cell is cleared. A blank Passcode empties
 * every cell and focuses the first. InitializeEntryCells divides the view's Width, so it needs a
 * laid-out view.
 */
using NordaVo.Models;
using System.Collections.Generic;
using System.Threading;
using CommunityToolkit.Maui.Core.Platform;
using NordaVo.Business;

namespace NordaVo.Controls;

public partial class PasscodeEntry : ContentView
{
    public static readonly BindableProperty PasscodeLengthProperty = BindableProperty.Create(nameof(PasscodeLength), typeof(int), typeof(PasscodeEntry));

    public int PasscodeLength
    {
        get { return (int)GetValue(PasscodeLengthProperty); }
        set { SetValue(PasscodeLengthProperty, value); }
    }

    /// <summary>
    /// TwoWay by default, so the values FormPasscode writes reach the bound source.
    /// </summary>
    public static readonly BindableProperty PasscodeProperty = BindableProperty.Create(nameof(Passcode), typeof(string), typeof(PasscodeEntry),
        defaultValue: string.Empty, defaultBindingMode: BindingMode.TwoWay);

    public string Passcode
    {
        get { return (string)GetValue(PasscodeProperty); }
        set { SetValue(PasscodeProperty, value); }
    }

    public PasscodeEntry()
	{
		InitializeComponent();
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(PasscodeLength))
        {
            var itemCells = new List<ItemCell>();

            for (int i = 0; i < PasscodeLength; i++)
            {
                itemCells.Add(new ItemCell { Index = i });
            }

            // Cells built here carry no CellSize; InitializeEntryCells replaces them with sized
            // cells.
            entryCellList.ItemSource = itemCells;
        }

        if (propertyName == nameof(Passcode))
        {
            // This also runs when FormPasscode produces an empty string, for example after the
            // only filled cell is cleared.
            if (string.IsNullOrWhiteSpace(Passcode))
            {
                foreach (Grid grid in entryCellList.Children)
                {
                    (grid.Children[0] as BorderlessEntry).Text = string.Empty;
                }

                (entryCellList.Children.FirstOrDefault() as Grid).Children[0].Focus();
            }
        }
    }

    public void InitializeEntryCells()
    {
        // With Width 330 and PasscodeLength 4: (330 - 30) / 4 = 75 per cell, leaving three 10-unit
        // gaps.
        var cellSize = (this.Width - (10 * (PasscodeLength - 1))) / PasscodeLength; 

        var itemCells = new List<ItemCell>();

        for (int i = 0; i < PasscodeLength; i++)
        {
            itemCells.Add(new ItemCell { Index = i, CellSize = cellSize });
        }

        entryCellList.ItemSource = itemCells;
    }

    private void OnEntryCellTextChanged(object sender, TextChangedEventArgs e)
    {
        var entry = (BorderlessEntry)sender;
        var itemCell = (ItemCell)entry.BindingContext;
        itemCell.Text = e.NewTextValue;

        FormPasscode();

        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            // The first cell has no earlier cell to move back to.
            if (itemCell.Index > 0)
            {
                MoveToNewIndex(itemCell.Index - 1);
            }
        }
        else
        {
            if (itemCell.Index == PasscodeLength - 1)
            {
                // When the last cell is filled, the keyboard is hidden instead of moving focus.
                entry.HideKeyboardAsync(CancellationToken.None);
            }
            else
            {
                MoveToNewIndex(itemCell.Index + 1);
            }
        }
    }

    /// <summary>
    /// Expects each child Grid to match the ItemSource index and hold the entry as its first child.
    /// </summary>
    private void MoveToNewIndex(int newIndex) 
    {        
        (this.entryCellList.Children[newIndex] as Grid).Children[0].Focus();
    }

    private void FormPasscode()
    {
        var passcode = string.Empty;

        foreach (ItemCell item in entryCellList.ItemSource)
        {
            // Blank cells are skipped, so cells "1", "", "3" give "13".
            if (!string.IsNullOrWhiteSpace(item.Text))
            { 
                passcode = passcode + item.Text;
            }
        }

        Passcode = passcode;
    }
}
