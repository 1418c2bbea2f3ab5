namespace NewWelteNex.ScriptService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ScriptServiceClient : System.ServiceModel.ClientBase<IScriptService>, IScriptService {
        
        public ScriptServiceClient() {
        }
        
        public NewWelteNex.ScriptService.ScriptIdentifier[] SearchForScriptsByDispenseDate(NewWelteNex.ScriptService.SearchForScriptsByDispenseDateRequest request) {
            return base.Channel.SearchForScriptsByDispenseDate(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ScriptService.ScriptIdentifier[]> SearchForScriptsByDispenseDateAsync(NewWelteNex.ScriptService.SearchForScriptsByDispenseDateRequest request) {
            return base.Channel.SearchForScriptsByDispenseDateAsync(request);
        }
        
        public NewWelteNex.ScriptService.ScriptIdentifier[] SearchForScriptsByCustomerCodes(NewWelteNex.ScriptService.SearchForScriptsByCustomerCodesRequest request) {
            return base.Channel.SearchForScriptsByCustomerCodes(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ScriptService.ScriptIdentifier[]> SearchForScriptsByCustomerCodesAsync(NewWelteNex.ScriptService.SearchForScriptsByCustomerCodesRequest request) {
            return base.Channel.SearchForScriptsByCustomerCodesAsync(request);
        }
        
        public NewWelteNex.ScriptService.ScriptIdentifier[] SearchForScriptsSinceTag(NewWelteNex.ScriptService.SearchForScriptsSinceTagRequest request) {
            return base.Channel.SearchForScriptsSinceTag(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ScriptService.ScriptIdentifier[]> SearchForScriptsSinceTagAsync(NewWelteNex.ScriptService.SearchForScriptsSinceTagRequest request) {
            return base.Channel.SearchForScriptsSinceTagAsync(request);
        }
        
        public NewWelteNex.ScriptService.Script[] GetScripts(NewWelteNex.ScriptService.GetScriptsRequest request) {
            return base.Channel.GetScripts(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ScriptService.Script[]> GetScriptsAsync(NewWelteNex.ScriptService.GetScriptsRequest request) {
            return base.Channel.GetScriptsAsync(request);
        }
        
        public void QueueRepeat(NewWelteNex.ScriptService.QueueRepeatRequest request) {
            base.Channel.QueueRepeat(request);
        }
        
        public System.Threading.Tasks.Task QueueRepeatAsync(NewWelteNex.ScriptService.QueueRepeatRequest request) {
            return base.Channel.QueueRepeatAsync(request);
        }
        
        public bool CreateExtempScript(NewWelteNex.ScriptService.CreateExtempScriptRequest request) {
            return base.Channel.CreateExtempScript(request);
        }
        
        public System.Threading.Tasks.Task<bool> CreateExtempScriptAsync(NewWelteNex.ScriptService.CreateExtempScriptRequest request) {
            return base.Channel.CreateExtempScriptAsync(request);
        }
    }
}
