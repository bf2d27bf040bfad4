using System;
using ConfigSuite.Internationalization;
using EventsEditor;
using EventsEditor.EventKernel;
using EventsEngine;
using Kernel.Logic;

namespace EventsEngine
{
   internal class ConditionEngine : AbstractEventEngine
   {
      public bool condition;

      public ConditionEngine( EventCondition e, EventsDocument o, int s )
         : base( e, o, s )
      {
         this.Condition = false;
      }

      public ILogicalExpr Exp
      {
         get { return ( ( EventCondition )this._ev ).ConditionTriggerExpression; }
      }

      public bool Condition
      {
         get { return condition; }
         set { condition = value; }
      }

      // Определяет тип триггера: событие проверяется в цикле,
      // либо только при вызове.
      public EnumEventType Type
      {
         get { return EnumEventType.Loop; }
      }

      public override bool CheckCondition()
      {
         bool newCondition;
         // With no expression the stored state never changes, so the trigger stays false from
         // construction on.
         if( Exp == null )
            return this.Condition;

         // The expression is cast to ILogicalUnit and run with a null argument; its bool result is
         // the new state.
         newCondition = Exp.Execute<bool>( null );

         // Acts only on a change of state, so each transition adds or removes this trigger from
         // ConditionTrue exactly once; a repeated true result never adds a duplicate entry.
         if( newCondition == this.Condition )
            return this.Condition;

         if( newCondition )
            EvEngine.ConditionTrue.Add( this );
         else
            EvEngine.ConditionTrue.Remove( this );

         // Stored after the list update, so the next call compares against the state just
         // recorded.
         this.Condition = newCondition;

         return this.Condition;
      }

      /// <summary>
      /// Устанавливает триггер на контекст. Как правило, когда
      /// триггер срабатывает, он добавляет себя в список
      /// работающих.
      /// Но могут возникнуть случаи, когда триггер работает
      /// всегда. Для этого он должен себя туда добавить принудительно.
      /// </summary>
      public override void Subscribe( Kernel.Engine.IEngine e, object o, int s, bool t )
      {
         base.Subscribe( e, o, s, t );
         if( Exp != null )
         {
                Exp.Subscribe( e, o, s, t );
         }
      }

      public override void AddLogics()
      {
         base.AddLogics();
         if( Exp != null )
            EvEngine.Logics.Units.Add(Exp);
      }

      public override void RemoveLogics()
      {
         base.RemoveLogics();
         if( Exp != null )
            EvEngine.Logics.Units.Remove(Exp);
      }

      public override string ReasonExecuted
      {
         // Unlike the other members, this getter does not check Exp for null before casting and
         // reading SourceCode.
         get { return StringTable.Trigger_Reason_Condition + Exp.SourceCode; }
      }
   }
}
