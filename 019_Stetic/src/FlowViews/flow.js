// Helpers shared by the Flow views: lists drawn from the view model, one-argument commands, and a
// status line for the script functions the view models call.
function flowText(value) {
    if (value === null || value === undefined) { return ''; }
    if (typeof value !== 'object') { return String(value); }
    var parts = [];
    for (var key in value) {
        var v = value[key];
        if (v !== null && typeof v !== 'object' && v !== '') { parts.push(key + ': ' + v); }
    }
    return parts.join(', ');
}

// Each <ol data-list="Path"> shows the items of that list (or the entries of that dictionary).
window.spinnakerUpdated = function () {
    var lists = document.querySelectorAll('[data-list]');
    for (var i = 0; i < lists.length; i++) {
        var value = spinnaker.get(lists[i].getAttribute('data-list'));
        var html = '';
        if (value && typeof value === 'object') {
            for (var key in value) {
                var item = document.createElement('li');
                item.textContent = (value instanceof Array ? '' : key + ' = ') + flowText(value[key]);
                html += item.outerHTML;
            }
        }
        lists[i].innerHTML = html;
    }
};

// A view model called a script function of the page: it is shown on the status line.
function flowScriptCalled(name, args) {
    var status = document.getElementById('status');
    if (status) { status.textContent = name + '(' + Array.prototype.slice.call(args).map(flowText).join(', ') + ')'; }
    window.spinnakerUpdated();
}

// <button data-call1="Path.Method"> sends the text of the input beside it as the one argument.
document.addEventListener('click', function (e) {
    var method = e.target.getAttribute && e.target.getAttribute('data-call1');
    if (method) { spinnaker.call(method, e.target.previousSibling.value); }
});
