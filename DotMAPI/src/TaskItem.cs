/*
 * Presents a task item as typed properties over the ItemPlus base and passes ItemType.Task with
 * the handle. Each property maps to one tag and casts GetProperty's object to its declared type,
 * so a getter throws when the stored value has another type or when a value-type property comes
 * back null. Status is the one conversion: the enum is stored as its int value.
 */
using System;

namespace DotMAPI
{
  public class TaskItem : ItemPlus 
  {
    public TaskItem(Store store, nint hItem)
      : base(store, hItem, ItemType.Task)
    {
    }

    public DateTime DeliveryTime
    {
      get { 
        // Uses a literal tag rather than a TaskProps constant, so the getter and setter must agree
        // on it.
        return (DateTime)GetProperty(0x0E060040u); 
      }
      set { 
        SetProperty(0x0E060040u, value); 
      }
    }

    public bool ReminderOverride
    {
      get { return (bool)GetProperty(TaskProps.ReminderOverride); }
      set { SetProperty(TaskProps.ReminderOverride, value); }
    }

    public string ReminderSound
    {
      get { return (string)GetProperty(TaskProps.ReminderSound); }
      set { SetProperty(TaskProps.ReminderSound, value); }
    }

    public bool ReminderSet
    {
      // Has the same name as AppointmentItem.ReminderSet but reads TaskProps.ReminderSet, a
      // separate constant.
      get { return (bool)GetProperty(TaskProps.ReminderSet); }
      set { SetProperty(TaskProps.ReminderSet, value); }
    }

    public string ReminderFile
    {
      get { return (string)GetProperty(TaskProps.ReminderFile); }
      set { SetProperty(TaskProps.ReminderFile, value); }
    }

    public DateTime ReminderTime
    {
      get { return (DateTime)GetProperty(TaskProps.ReminderTime); }
      set { SetProperty(TaskProps.ReminderTime, value); }
    }

    public string BillingInformation
    {
      // Reads an ItemPlusProps tag; apart from the literal DeliveryTime tag, every other property
      // here uses TaskProps.
      get { return (string)GetProperty(ItemPlusProps.BillingInfo); }
      set { SetProperty(ItemPlusProps.BillingInfo, value); }
    }

    public string[] ContactNames
    {
      // A multi-valued string property; the cast expects a string array.
      get { return (string[])GetProperty(TaskProps.ContactNames); }
      set { SetProperty(TaskProps.ContactNames, value); }
    }

    public DateTime StartDate
    {
      // StartDate and DueDate use tags separate from CommonStart and CommonEnd, and nothing here
      // keeps the two pairs in step.
      get { return (DateTime)GetProperty(TaskProps.StartDate); }
      set { SetProperty(TaskProps.StartDate, value); }
    }

    public DateTime CommonStart
    {
      get { return (DateTime)GetProperty(TaskProps.CommonStart); }
      set { SetProperty(TaskProps.CommonStart, value); }
    }

    public DateTime DueDate
    {
      get { return (DateTime)GetProperty(TaskProps.DueDate); }
      set { SetProperty(TaskProps.DueDate, value); }
    }

    public DateTime CommonEnd
    {
      get { return (DateTime)GetProperty(TaskProps.CommonEnd); }
      set { SetProperty(TaskProps.CommonEnd, value); }
    }

    public double PercentComplete
    {
      // Typed as a double, unlike the int-valued Duration, TotalWork and ActualWork.
      get { return (double)GetProperty(TaskProps.PercentComplete); }
      set { SetProperty(TaskProps.PercentComplete, value); }
    }

    public DateTime DateCompleted
    {
      get { return (DateTime)GetProperty(TaskProps.DateCompleted); }
      set { SetProperty(TaskProps.DateCompleted, value); }
    }

    public int Duration
    {
      get { return (int)GetProperty(TaskProps.Duration); }
      set { SetProperty(TaskProps.Duration, value); }
    }

    public bool TeamTask
    {
      get { return (bool)GetProperty(TaskProps.TeamTask); }
      set { SetProperty(TaskProps.TeamTask, value); }
    }

    public bool Complete
    {
      get { return (bool)GetProperty(TaskProps.Complete); }
      set { SetProperty(TaskProps.Complete, value); }
    }

    public int TotalWork
    {
      get { return (int)GetProperty(TaskProps.TotalWork); }
      set { SetProperty(TaskProps.TotalWork, value); }
    }

    public int ActualWork
    {
      get { return (int)GetProperty(TaskProps.ActualWork); }
      set { SetProperty(TaskProps.ActualWork, value); }
    }

    public string Owner
    {
      get { return (string)GetProperty(TaskProps.Owner); }
      set { SetProperty(TaskProps.Owner, value); }
    }

    public DotMAPI.TaskStatus Status
    {
      // Unboxes the stored value directly as TaskStatus; the CLR allows this when the boxed value
      // is an int, which the setter ensures for values written through it.
      get { return (DotMAPI.TaskStatus)GetProperty(TaskProps.Status); }
      set { SetProperty(TaskProps.Status, (int)value); }
    }

    public bool IsRecurring
    {
      get { return (bool)GetProperty(TaskProps.IsRecurring); }
      set { SetProperty(TaskProps.IsRecurring, value); }
    }
  }
}
